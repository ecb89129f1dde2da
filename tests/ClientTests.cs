/*
 * Plays the mod as a farmhand (ID 2, with the host as ID 1) through Game.Play and checks what it
 * printed and sent. Going to bed is acted out as a dialogue box followed by the game's sleep ready
 * check, and each menu change reaches the mod as MenuChanged. Game1's fields are static, so a test
 * can still check the menu left open after Play returns.
 */
using StardewValley;
using Xunit;

namespace AlwaysOnServer.Tests
{
    public class ClientTests
    {
        private static readonly string[] InBed = ["load client", "menu dialogue", "menu ready"];

        [Fact]
        public void StartsAsClient()
        {
            Assert.Contains("[INFO] [Always On Server] Memulai sebagai Client.", Game.Play("load client"));
        }

        [Fact]
        public void ShowsTheHostsMessages()
        {
            // The console splits each line into at most four words, so all the text after the
            // message type, spaces included, becomes the message.
            string output = Game.Play("load client",
                "msg 1 WelcomeMessage Welcome to the server, Player 2!",
                "msg 1 LeftMessage Player 3 Left Server");

            Assert.Contains("[chat] Welcome to the server, Player 2!", output);
            Assert.Contains("[HUD] Welcome to the server, Player 2!", output);
            Assert.Contains("[HUD] Player 3 Left Server", output);
        }

        [Fact]
        public void PutsItsOwnReadyDialogInPlaceWhenThePlayerGoesToBed()
        {
            string output = Game.Play(InBed);

            Assert.IsType<CustomReadyCheckDialog>(Game1.activeClickableMenu);
            Assert.Contains("[send] PlayerSleepStatus to all: inbed_ok", output);
        }

        [Fact]
        public void ReportsADeclinedBed()
        {
            string output = Game.Play("load client", "menu dialogue", "menu none");

            Assert.Contains("[send] PlayerSleepStatus to all: inbed_cancel", output);
            Assert.DoesNotContain("inbed_ok", output);
            Assert.Null(Game1.activeClickableMenu);
        }

        [Fact]
        public void NoButtonClosesTheReadyDialogForGood()
        {
            // DrawsTheReadyDialog expects the dialog's button at 600,410 with size 80x40, so the
            // click at 640,430 lands inside it.
            string output = Game.Play([.. InBed, "click 640 430"]);

            // Only the output from the cancel notice onward is checked, because going to bed has
            // already sent inbed_ok earlier.
            string afterClick = output[output.IndexOf("[HUD] Kamu batal tidur!")..];
            Assert.Contains("[send] PlayerSleepStatus to all: inbed_cancel", afterClick);
            Assert.DoesNotContain("inbed_ok", afterClick);
            Assert.Null(Game1.activeClickableMenu);
        }

        [Fact]
        public void DrawsTheReadyDialog()
        {
            string output = Game.Play([.. InBed, "draw"]);

            Assert.Contains("[draw] dialogue box", output);
            Assert.Contains("[draw] text Apakah kamu ingin tidur sekarang?", output);
            Assert.Contains("[draw] cursor", output);
            Assert.Contains("[draw] button {X:600 Y:410 Width:80 Height:40}", output);
        }

        [Fact]
        public void TakesOnlyTheHostsGoAhead()
        {
            // The first AdvanceDay message carries different text and must not count as the
            // go-ahead. Splitting on the received-message log puts whatever follows each message
            // into its own part, and the wait gives the mod's delayed work time to print.
            string output = Game.Play([.. InBed, "msg 1 AdvanceDay Host Ready", "msg 1 AdvanceDay Host Ready to Advance Day", "wait 100"]);

            string[] messages = output.Split("Menerima pesan dari AlwaysOnServer.");
            Assert.DoesNotContain("ExecuteNewDay", messages[1]);
            Assert.Contains("[send] ExecuteNewDay to all: execute_new_day", messages[2]);
            Assert.Null(Game1.activeClickableMenu);
        }

        [Fact]
        public void ShowsHowManyAreInBed()
        {
            string output = Game.Play("load client", "menu ready", "tick", "draw");

            Assert.Contains("[draw] text Waiting for other players to sleep... 1/1", output);
        }
    }
}
