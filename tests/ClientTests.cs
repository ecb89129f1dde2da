using Xunit;

namespace AlwaysOnServer.Tests
{
    public class ClientTests
    {
        [Fact]
        public void C1_StartsAsClient()
        {
            Assert.Contains("[INFO] [Always On Server] Memulai sebagai Client.", Game.Play("load client"));
        }

        [Fact]
        public void C2_ShowsTheHostsMessages()
        {
            string output = Game.Play("load client",
                "msg 1 WelcomeMessage Welcome to the server, Player 2!",
                "msg 1 LeftMessage Player 3 Left Server");

            Assert.Contains("[chat] Welcome to the server, Player 2!", output);
            Assert.Contains("[HUD] Welcome to the server, Player 2!", output);
            Assert.Contains("[HUD] Player 3 Left Server", output);
        }
    }
}
