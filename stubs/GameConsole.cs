// Stand-in for the game's console and its mod loader, which can't be had here: it loads the mod
// from its folder as the loader does, then plays the game's part from the commands typed at it
// (README.md lists them).
using System.Reflection;
using System.Text.Json;
using StardewModdingAPI.Events;
using StardewValley;
using StardewValley.Menus;

namespace StardewModdingAPI
{
    public class GameConsole
    {
        private readonly ModHelper helper = new();
        private readonly Manifest manifest;
        private Farmer player;
        private IClickableMenu reportedMenu;

        public static void Main(string[] args)
        {
            var console = new GameConsole(args[0]);
            for (string line; (line = Console.ReadLine()) != null;)
                console.Run(line);
        }

        /// <summary>Loads the mod in the given folder and calls its Entry.</summary>
        public GameConsole(string modFolder)
        {
            manifest = JsonSerializer.Deserialize<Manifest>(File.ReadAllText(Path.Combine(modFolder, "manifest.json")));
            var assembly = Assembly.LoadFrom(Path.GetFullPath(Path.Combine(modFolder, manifest.EntryDll)));
            var mod = (Mod)Activator.CreateInstance(assembly.GetTypes().First(t => t.IsSubclassOf(typeof(Mod))));
            mod.Helper = helper;
            mod.Monitor = new ConsoleMonitor();
            mod.ModManifest = manifest;
            Console.WriteLine($"[game] loading {manifest.Name} {manifest.Version}");
            mod.Entry(helper);
        }

        public void Run(string line)
        {
            string[] words = line.Split(' ', 4);
            switch (words[0])
            {
                case "load":
                    bool host = words[1] == "host";
                    player = new Farmer { UniqueMultiplayerID = host ? 1 : 2 };
                    Game1.onlineFarmers = host ? [player] : [new Farmer { UniqueMultiplayerID = 1 }, player];
                    (Game1.timeOfDay, Game1.day, Game1.timePasses) = (600, 1, true);
                    Game1.activeClickableMenu = reportedMenu = null;
                    Game1.afterDialogues = null;
                    Context.IsMainPlayer = host;
                    helper.Events.GameLoop.SaveLoaded?.Invoke(null, new SaveLoadedEventArgs());
                    break;
                case "join":
                {
                    long id = long.Parse(words[1]);
                    Game1.onlineFarmers.Add(new Farmer { UniqueMultiplayerID = id });
                    helper.Events.Multiplayer.PeerContextReceived?.Invoke(null, new(new(id)));
                    break;
                }
                case "leave":
                {
                    long id = long.Parse(words[1]);
                    Game1.onlineFarmers.RemoveAll(f => f.UniqueMultiplayerID == id);
                    helper.Events.Multiplayer.PeerDisconnected?.Invoke(null, new(new(id)));
                    break;
                }
                case "msg":
                    helper.Events.Multiplayer.ModMessageReceived?.Invoke(null, new(long.Parse(words[1]), manifest.UniqueID, words[2], words.Length > 3 ? words[3] : ""));
                    break;
                case "menu" when words[1] == "dialogue":
                    Game1.activeClickableMenu = new DialogueBox();
                    break;
                case "menu" when words[1] == "ready":
                    player.isInBed.Value = true;
                    player.currentLocation = new GameLocation { Name = "FarmHouse" };
                    Game1.activeClickableMenu = new ReadyCheckDialog("sleep", true, null, null);
                    break;
                case "menu" when words[1] == "none":
                    var closedMenu = Game1.activeClickableMenu;
                    Game1.exitActiveMenu();
                    if (closedMenu is DialogueBox && Game1.afterDialogues is { } afterDialogues)
                    {
                        Game1.afterDialogues = null;
                        afterDialogues();
                    }
                    break;
                case "click":
                    Game1.activeClickableMenu?.receiveLeftClick(int.Parse(words[1]), int.Parse(words[2]));
                    break;
                case "draw":
                    Game1.activeClickableMenu?.draw(null);
                    break;
                case "tick":
                    for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
                    {
                        // Each tick here moves the clock ten minutes, jumping from :50 to the next
                        // hour (650 becomes 700), before UpdateTicked is raised. In the game, ten
                        // minutes of clock take about seven real seconds, some 420 ticks at 60 per
                        // second.
                        if (Game1.timePasses)
                            Game1.timeOfDay += Game1.timeOfDay % 100 == 50 ? 50 : 10;
                        CheckMenu();
                        helper.Events.GameLoop.UpdateTicked?.Invoke(null, new UpdateTickedEventArgs());
                    }
                    Console.WriteLine($"[game] time {Game1.timeOfDay}");
                    break;
                case "wait":
                    Thread.Sleep(int.Parse(words[1]));
                    break;
                default:
                    Console.WriteLine($"[game] unknown command: {line}");
                    break;
            }
            CheckMenu();
        }

        /// <summary>Raises MenuChanged, as the loader does, until the menu stays put.</summary>
        private void CheckMenu()
        {
            while (Game1.activeClickableMenu != reportedMenu)
            {
                var oldMenu = reportedMenu;
                reportedMenu = Game1.activeClickableMenu;
                helper.Events.Display.MenuChanged?.Invoke(null, new(oldMenu, reportedMenu));
            }
        }
    }
}
