using Xunit;

namespace AlwaysOnServer.Tests
{
    public class HostTests
    {
        [Fact]
        public void H1_StartsAsHost()
        {
            string output = Game.Play("load host");

            int loaded = output.IndexOf("[INFO] [Always On Server] Mod successfully Load.");
            Assert.InRange(loaded, 0, output.IndexOf("[INFO] [Always On Server] Memulai sebagai Host."));
        }

        [Fact]
        public void H2_GreetsEachPlayerWhoJoins()
        {
            string output = Game.Play("load host", "join 2", "join 3", "wait 1200");

            Assert.Contains("Player 2 joined the game.", output);
            Assert.Contains("[send] WelcomeMessage to 2:  Welcome to the server, Player 2!", output);
            Assert.Contains("[send] WelcomeMessage to 3:  Welcome to the server, Player 3!", output);
            Assert.Contains("Ada pemain lain yang online. Waktu berjalan normal.", output);
        }
    }
}
