/*
 * Plays the mod as the host, ID 1, through Game.Play. The join and leave commands add or remove a
 * farmer and raise the peer events, msg delivers a client's message, and tick runs the clock. The
 * wait lines sleep so that the mod's delayed work can print before the output is returned.
 */
using Xunit;

namespace AlwaysOnServer.Tests
{
    public class HostTests
    {
        [Fact]
        public void StartsAsHost()
        {
            string output = Game.Play("load host");

            int loaded = output.IndexOf("[INFO] [Always On Server] Mod successfully Load.");
            // The load message must be present and come no later than the host message; a missing
            // host message gives -1 and fails the range.
            Assert.InRange(loaded, 0, output.IndexOf("[INFO] [Always On Server] Memulai sebagai Host."));
        }

        [Fact]
        public void GreetsEachPlayerWhoJoins()
        {
            string output = Game.Play("load host", "join 2", "join 3", "wait 1200");

            Assert.Contains("Player 2 joined the game.", output);
            Assert.Contains("[send] WelcomeMessage to 2:  Welcome to the server, Player 2!", output);
            Assert.Contains("[send] WelcomeMessage to 3:  Welcome to the server, Player 3!", output);
            Assert.Contains("Ada pemain lain yang online. Waktu berjalan normal.", output);
        }

        [Fact]
        public void TellsTheOthersWhoLeft()
        {
            string output = Game.Play("load host", "join 2", "join 3", "leave 3", "leave 2", "wait 1200");

            // Player 3 leaves while 1, 2 and 3 are online, so the notice goes to 1 and 2; when 2
            // then leaves, only 1 is left to tell.
            Assert.Contains("[send] LeftMessage to 1,2: Player 3 Left Server", output);
            Assert.Contains("[send] LeftMessage to 1: Player 2 Left Server", output);
            Assert.Contains("Hanya Host yang online. Menghentikan waktu...", output);
        }

        [Fact]
        public void HoldsTheClockOnlyWhileTheHostIsAlone()
        {
            // Tick advances the clock before raising UpdateTicked, so the first tick reaches 610.
            // The test expects the mod to stop the clock there, so the next two ticks stay at 610.
            // With player 2 online the clock runs again, to 620 and 630, and after 2 leaves it
            // stays at 630.
            string output = Game.Play("load host", "tick 3", "join 2", "wait 1200", "tick 2", "leave 2", "wait 1200", "tick 2");

            Assert.Contains("[HOST] Waktu dihentikan di 610", output);
            var times = output.Split('\n').Where(l => l.StartsWith("[game] time")).Select(l => l.Trim());
            Assert.Equal(["[game] time 610", "[game] time 630", "[game] time 630"], times);
        }

        [Fact]
        public void GivesTheGoAheadWhenAllAreInBed_AndCountsEachNightAfresh()
        {
            string output = Game.Play("load host", "join 2", "join 3", "wait 1200",
                "msg 2 PlayerSleepStatus inbed_ok", "msg 3 PlayerSleepStatus inbed_ok",
                "msg 2 PlayerSleepStatus inbed_ok");

            // A single go-ahead splits the output into two parts; player 2's second inbed_ok lands
            // after it and is counted afresh.
            string[] nights = output.Split("[send] AdvanceDay to all: Host Ready to Advance Day");
            Assert.Equal(2, nights.Length);
            Assert.Contains("1 dari 2 Client sudah tidur.", nights[0]);
            Assert.Contains("Semua Client sudah tidur.", nights[0]);
            Assert.Contains("1 dari 2 Client sudah tidur.", nights[1]);
        }

        [Fact]
        public void NoLongerCountsAPlayerWhoCancels_AndIgnoresAnUnknownStatus()
        {
            string output = Game.Play("load host", "join 2", "join 3", "wait 1200",
                "msg 2 PlayerSleepStatus inbed_ok", "msg 2 PlayerSleepStatus inbed_cancel",
                "msg 2 PlayerSleepStatus inbed_maybe", "msg 3 PlayerSleepStatus inbed_ok");

            Assert.DoesNotContain("Semua Client sudah tidur.", output);
            // The cancel drops player 2, the unknown status changes nothing, and player 3 then
            // makes one of two, which must be the last line printed.
            Assert.EndsWith("[INFO] [HOST] 1 dari 2 Client sudah tidur.", output.Trim());
        }

        [Fact]
        public void NoLongerCountsAPlayerWhoLeft()
        {
            string output = Game.Play("load host", "join 2", "join 3", "wait 1200",
                "msg 2 PlayerSleepStatus inbed_ok", "leave 2", "msg 3 PlayerSleepStatus inbed_ok", "wait 1200");

            Assert.Contains("[send] AdvanceDay to all: Host Ready to Advance Day", output);
        }

        [Fact]
        public void StartsTheNewDayWhenAClientAsks()
        {
            string output = Game.Play("load host", "msg 2 ExecuteNewDay execute_new_day", "wait 3500");

            Assert.Contains("Menjalankan Game1.NewDay(0f)...", output);
            Assert.Contains("[game] day 2 begins", output);

            // A second Play starts a fresh mod and log but loads the save twice; the join and the
            // request must still give exactly one welcome and one new day.
            output = Game.Play("load host", "load host", "join 2", "msg 2 ExecuteNewDay execute_new_day", "wait 3500");
            Assert.Single(output.Split('\n'), l => l.StartsWith("[send] WelcomeMessage"));
            Assert.Single(output.Split('\n'), l => l.StartsWith("[game] day"));
        }
    }
}
