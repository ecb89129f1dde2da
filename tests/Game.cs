using StardewModdingAPI;

// The game's state is static: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AlwaysOnServer.Tests
{
    public static class Game
    {
        /// <summary>Loads the mod from the test's output folder, as the README's start command does,
        /// types the lines at the stand-in's console and returns what it printed.</summary>
        public static string Play(params string[] lines)
        {
            // A test runs on a pool thread and blocks it while it waits, where the console blocks
            // its own main thread: keep threads free for the mod's delayed tasks.
            ThreadPool.SetMinThreads(8, 8);
            var output = new StringWriter();
            Console.SetOut(output);
            var console = new GameConsole(AppContext.BaseDirectory);
            foreach (string line in lines)
                console.Run(line);
            return output.ToString();
        }
    }
}
