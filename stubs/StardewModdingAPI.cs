// Stand-in for the game's mod loader, which can't be had here: only the members that the mod
// calls. What the real loader would log or send over the network, it prints.
using StardewModdingAPI.Events;
using StardewValley;
using StardewValley.Menus;

namespace StardewModdingAPI
{
    public abstract class Mod
    {
        public IModHelper Helper { get; internal set; }
        public IMonitor Monitor { get; internal set; }
        public Manifest ModManifest { get; internal set; }

        public abstract void Entry(IModHelper helper);
    }

    /// <summary>The mod's manifest.json.</summary>
    public class Manifest
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string UniqueID { get; set; }
        public string EntryDll { get; set; }
    }

    public interface IModHelper
    {
        ModEvents Events { get; }
        MultiplayerHelper Multiplayer { get; }
    }

    internal class ModHelper : IModHelper
    {
        public ModEvents Events { get; } = new();
        public MultiplayerHelper Multiplayer { get; } = new();
    }

    public class MultiplayerHelper
    {
        /// <summary>The other players are the person at the console: the message is printed.</summary>
        public void SendMessage<TMessage>(TMessage message, string messageType, string[] modIDs, long[] playerIDs = null)
            => Console.WriteLine($"[send] {messageType} to {(playerIDs == null ? "all" : string.Join(",", playerIDs))}: {message}");
    }

    public enum LogLevel { Info, Warn }

    public interface IMonitor
    {
        void Log(string message, LogLevel level);
    }

    internal class ConsoleMonitor : IMonitor
    {
        public void Log(string message, LogLevel level) => Console.WriteLine($"[{level.ToString().ToUpper()}] {message}");
    }

    public static class Context
    {
        public static bool IsMainPlayer { get; internal set; }
        /// <summary>
        /// Here multiplayer means that more than one farmer is online. In SMAPI it is true in any
        /// multiplayer session, even with no one else connected.
        /// </summary>
        public static bool IsMultiplayer => Game1.getOnlineFarmers().Count > 1;
    }
}

namespace StardewModdingAPI.Events
{
    // Delegate fields rather than events, so that the console can raise them.
    public class ModEvents
    {
        public GameLoopEvents GameLoop { get; } = new();
        public MultiplayerEvents Multiplayer { get; } = new();
        public DisplayEvents Display { get; } = new();
    }

    public class GameLoopEvents
    {
        public EventHandler<SaveLoadedEventArgs> SaveLoaded;
        public EventHandler<UpdateTickedEventArgs> UpdateTicked;
    }

    public class MultiplayerEvents
    {
        public EventHandler<PeerContextReceivedEventArgs> PeerContextReceived;
        public EventHandler<PeerDisconnectedEventArgs> PeerDisconnected;
        public EventHandler<ModMessageReceivedEventArgs> ModMessageReceived;
    }

    public class DisplayEvents
    {
        public EventHandler<MenuChangedEventArgs> MenuChanged;
    }

    public record SaveLoadedEventArgs;
    public record UpdateTickedEventArgs;
    public record MultiplayerPeer(long PlayerID);
    public record PeerContextReceivedEventArgs(MultiplayerPeer Peer);
    public record PeerDisconnectedEventArgs(MultiplayerPeer Peer);
    public record MenuChangedEventArgs(IClickableMenu OldMenu, IClickableMenu NewMenu);

    public record ModMessageReceivedEventArgs(long FromPlayerID, string FromModID, string Type, object Message)
    {
        /// <summary>
        /// ReadAs only casts the stored object here, so the object must already be of type T;
        /// SMAPI's ReadAs converts the received JSON into T.
        /// </summary>
        public T ReadAs<T>() => (T)Message;
    }
}
