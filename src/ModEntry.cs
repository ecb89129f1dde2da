using System.Threading.Tasks;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;

namespace AlwaysOnServer
{
    public class ModEntry : Mod
    {
        private HostManager _hostManager;
        private ClientManager _clientManager;

        public static ModEntry Instance { get; private set; }

        /// <summary>
        /// Managers are created at save load, not here, because Context.IsMainPlayer is only known
        /// once a save is loaded.
        /// </summary>
        public override void Entry(IModHelper helper)
        {
            Instance = this;
            this.Monitor.Log("[Always On Server] Mod successfully Load.", LogLevel.Info);
            helper.Events.GameLoop.SaveLoaded += OnSaveLoaded;
        }

        /// <summary>
        /// Method to send massage to client
        /// </summary>
        /// <param name="playersId"></param>
        /// <param name="message"></param>
        /// <param name="massageType"></param>
        public void SendMassageToClient(long[] playersId, string message, string massageType)
        {
            // Restricting the message to this mod's ID and the given player IDs means only those
            // peers' copies of this mod receive it.
            this.Helper.Multiplayer.SendMessage(
                    message,
                    massageType,
                    new[] { this.ModManifest.UniqueID }, //check mod id
                    playersId
                );
        }
        private void OnSaveLoaded(object sender, SaveLoadedEventArgs e)
        {
            Monitor.Log("[Always On Server] Permainan dimulai, inisialisasi mod...", LogLevel.Info);

            // Take off the handlers that a save loaded earlier in this session attached, so none runs twice
            if (_hostManager != null)
            {
                Helper.Events.Multiplayer.ModMessageReceived -= _hostManager.OnMessageHostReceived;
                Helper.Events.GameLoop.UpdateTicked -= _hostManager.OnUpdateTicked;
                Helper.Events.Multiplayer.PeerContextReceived -= _hostManager.OnPlayerJoined;
                Helper.Events.Multiplayer.PeerDisconnected -= _hostManager.OnPlayerLeft;
            }
            if (_clientManager != null)
            {
                Helper.Events.Multiplayer.ModMessageReceived -= _clientManager.OnMessageClientReceived;
                Helper.Events.Display.MenuChanged -= _clientManager.OnMenuChanged;
            }

            if (Context.IsMainPlayer) // ✅ pastikan hanya dijalankan oleh Host
            {
                Monitor.Log("[Always On Server] Memulai sebagai Host.", LogLevel.Info);
                _hostManager = new HostManager(Helper, Monitor);
                _hostManager.Initialize();
                Helper.Events.Multiplayer.ModMessageReceived += _hostManager.OnMessageHostReceived;
                Helper.Events.GameLoop.UpdateTicked += _hostManager.OnUpdateTicked;
            }
            else
            {
                Monitor.Log("[Always On Server] Memulai sebagai Client.", LogLevel.Info);
                _clientManager = new ClientManager(Helper, Monitor);
                _clientManager.Initialize();
                Helper.Events.Multiplayer.ModMessageReceived += _clientManager.OnMessageClientReceived;
                Helper.Events.Display.MenuChanged += _clientManager.OnMenuChanged;
            }
        }

        /// <summary>
        /// Runs on a background task; IsSaving is checked after the three-second wait, so a save
        /// that starts during the wait is seen. Game1.NewDay is then called from that task rather
        /// than the game thread.
        /// </summary>
        public void DelayedNewDay()
        {
            // ✅ Jalankan pergantian hari dengan delay agar DialogueBox tidak muncul lagi
            Task.Run(async () =>
            {
                // Clients return here, so calling this on a client has no effect.
                if (!Context.IsMainPlayer) return; // ✅ Pastikan hanya Host

                Monitor.Log("[SYSTEM] Memulai proses pergantian hari...", LogLevel.Info);

                await Task.Delay(3000); // Jeda 3 detik untuk memastikan DialogueBox sudah tidak muncul

                //check is game in process of saving new day
                if (Game1.game1 != null && Game1.game1.IsSaving)
                {
                    Monitor.Log("[SYSTEM] Hari sudah dalam proses berganti. Skip eksekusi.", LogLevel.Warn);
                    return;
                }

                Monitor.Log("[SYSTEM] Menjalankan Game1.NewDay(0f)...", LogLevel.Info);
                Game1.NewDay(0f);
            });
        }
    }
}
