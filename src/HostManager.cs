using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;

namespace AlwaysOnServer
{
    /// <summary>
    /// Host-side half: greets and announces players, freezes the clock while alone, and counts
    /// sleeping clients.
    /// </summary>
    public class HostManager
    {
        private readonly IModHelper _helper;
        private readonly IMonitor _monitor;
        /// <summary>
        /// -1 means no frozen time is stored; it is set on the first tick alone and cleared when
        /// anyone else is online.
        /// </summary>
        private int lastTime = -1; // Simpan waktu terakhir sebelum di-stop

        /// <summary>
        /// Emptied once the go-ahead is sent; a cancel or a disconnect takes the player off.
        /// </summary>
        private List<long> SleepingClients = new List<long>(); // ✅ Menyimpan daftar ID pemain yang sudah tidur

        public HostManager(IModHelper helper, IMonitor monitor)
        {
            _helper = helper;
            _monitor = monitor;
        }

        public void Initialize()
        {
            _helper.Events.Multiplayer.PeerContextReceived += OnPlayerJoined;
            _helper.Events.Multiplayer.PeerDisconnected += OnPlayerLeft;
        }

        public void OnPlayerJoined(object sender, PeerContextReceivedEventArgs e)
        {
            if (!Context.IsMultiplayer)
            {
                _monitor.Log("⚠ Tidak dalam mode multiplayer, tidak mengirim pesan.", LogLevel.Warn);
                return;
            }

            _monitor.Log($"Player {e.Peer.PlayerID} joined the game.", LogLevel.Info);

            //send client greeting message
            ModEntry.Instance.SendMassageToClient(
                new[] { e.Peer.PlayerID },
                $" Welcome to the server, Player {e.Peer.PlayerID}!",
                "WelcomeMessage");

            // Runs one second later on a thread-pool thread, not on the game loop, so it reads
            // game state off the main thread.
            Task.Delay(1000).ContinueWith(_ => CheckIfOnlyHostOnline());
        }

        public void OnPlayerLeft(object sender, PeerDisconnectedEventArgs e)
        {
            // Read after the disconnect event, so the list is taken from whoever getOnlineFarmers
            // still returns at that moment.
            long[] remainingPlayerIds = Game1.getOnlineFarmers()
                .Select(p => p.UniqueMultiplayerID)
                .ToArray();
            _monitor.Log($"Player {e.Peer.PlayerID} left the game.", LogLevel.Info);
            SleepingClients.Remove(e.Peer.PlayerID);

            //send client left message
            ModEntry.Instance.SendMassageToClient(
                remainingPlayerIds,
                $"Player {e.Peer.PlayerID} Left Server", "LeftMessage");

            Task.Delay(1000).ContinueWith(_ => CheckIfOnlyHostOnline());

        }

        /// <summary>
        /// Memeriksa apakah hanya Host yang online di server.
        /// </summary>
        public void CheckIfOnlyHostOnline()
        {
            _monitor.Log("[HOST] Memeriksa jumlah pemain online...", LogLevel.Info);

            // Jika hanya Host yang online
            if (Game1.getOnlineFarmers().Count == 1 && Context.IsMainPlayer)
            {
                _monitor.Log("[HOST] Hanya Host yang online. Menghentikan waktu...", LogLevel.Info);
                Game1.shouldTimePass(false);
            }
            else
            {
                _monitor.Log("[HOST] Ada pemain lain yang online. Waktu berjalan normal.", LogLevel.Info);
                Game1.shouldTimePass(true);
            }
        }

        /// <summary>
        /// Menangani pesan multiplayer dari Client.
        /// </summary>
        public void OnMessageHostReceived(object sender, ModMessageReceivedEventArgs e)
        {
            //check is mod compatible
            if (e.FromModID != ModEntry.Instance.ModManifest.UniqueID)
                return;

            // ✅ Jika pesan tentang tidur dari client
            if (e.Type == "PlayerSleepStatus")
            {
                string result = e.ReadAs<string>();
                if (result == "inbed_ok")
                {
                    _monitor.Log($"[HOST] Pemain {e.FromPlayerID} sudah tidur.", LogLevel.Info);

                    // ✅ Tambahkan Client ke daftar yang sudah tidur
                    if (!SleepingClients.Contains(e.FromPlayerID))
                    {
                        SleepingClients.Add(e.FromPlayerID);
                    }

                    // ✅ Periksa apakah semua client sudah tidur
                    CheckAllClientsSleeping();
                }
                if (result == "inbed_cancel")
                {
                    _monitor.Log($"[HOST] Pemain {e.FromPlayerID} membatalkan tidur.", LogLevel.Info);
                    SleepingClients.Remove(e.FromPlayerID);
                }
            }

            // ✅ Jika perintah dari client untuk maju ke hari berikutnya
            if (e.Type == "ExecuteNewDay")
            {
                _monitor.Log("[HOST] Menjalankan proses pergantian hari...", LogLevel.Info);
                ModEntry.Instance.DelayedNewDay();
            }

        }

        /// <summary>
        /// Memeriksa apakah semua Client sudah tidur menggunakan SleepingClients
        /// </summary>
        private void CheckAllClientsSleeping()
        {
            int totalClients = Game1.getOnlineFarmers().Count(p => !p.IsMainPlayer); // Jumlah pemain online selain Host
            if (SleepingClients.Count == totalClients)
            {
                _monitor.Log("[HOST] Semua Client sudah tidur.", LogLevel.Info);
                // Broadcast to every peer running this mod; clients act on it only when their
                // custom dialog is open.
                _helper.Multiplayer.SendMessage("Host Ready to Advance Day", "AdvanceDay", new[] { ModEntry.Instance.ModManifest.UniqueID });
                SleepingClients.Clear();
            }
            else
            {
                _monitor.Log("[HOST] " + SleepingClients.Count + " dari " + totalClients + " Client sudah tidur.", LogLevel.Info);
            }
        }

        /// <summary>
        /// Mengunci waktu jika hanya Host yang online.
        /// </summary>
        public void OnUpdateTicked(object sender, UpdateTickedEventArgs e)
        {
            if (!Context.IsMainPlayer)
                return;

            // One online farmer means the host is alone; timeOfDay is then rewritten every tick
            // back to the stored value.
            if (Game1.getOnlineFarmers().Count == 1)
            {
                if (lastTime == -1)
                {
                    lastTime = Game1.timeOfDay; // Simpan waktu terakhir sebelum stop
                }

                // ✅ Paksa waktu tetap berhenti
                Game1.timeOfDay = lastTime;

                // Logs on every tick while alone, about sixty lines a second.
                _monitor.Log($"[HOST] Waktu dihentikan di {lastTime}", LogLevel.Info);
            }
            else
            {
                lastTime = -1; // ✅ Jika ada pemain, reset untuk simpan waktu yang valid
            }
        }

    }
}
