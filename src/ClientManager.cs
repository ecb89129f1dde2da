using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;
using StardewValley.BellsAndWhistles;
using StardewValley.Menus;

namespace AlwaysOnServer
{
    /// <summary>
    /// Client-side half of the sleep handshake. All sleep state is exchanged through mod messages
    /// tagged with this mod's own unique ID, so peers without the mod never send or receive them.
    /// </summary>
    public class ClientManager
    {
        private readonly IModHelper _helper;
        private readonly IMonitor _monitor;

        public ClientManager(IModHelper helper, IMonitor monitor)
        {
            _helper = helper;
            _monitor = monitor;
        }

        public void Initialize()
        {
            _helper.Events.GameLoop.UpdateTicked += (sender, e) => UpdateReadyCheckDialogMessage();
        }

        /// <summary>
        /// Messages from any other mod are dropped before the type is read, so type names only have
        /// to be unique within this mod.
        /// </summary>
        public void OnMessageClientReceived(object sender, ModMessageReceivedEventArgs e)
        {
            _monitor.Log($"[CLIENT] Menerima pesan dari {e.FromModID}.", LogLevel.Warn);
            //check is mod compatible
            if (e.FromModID != ModEntry.Instance.ModManifest.UniqueID)
                return;
            if (e.Type == "WelcomeMessage")
            {
                string ReceivedMessage = e.ReadAs<string>();
                Game1.chatBox.addMessage(ReceivedMessage, Color.White);
                Game1.addHUDMessage(new HUDMessage(ReceivedMessage, 2));
            }
            if (e.Type == "LeftMessage")
            {
                string ReceivedMessage = e.ReadAs<string>();
                Game1.addHUDMessage(new HUDMessage(ReceivedMessage, 2));
            }
            // Sent by the host only after every client it counts has reported "inbed_ok"; the
            // payload string must match the host's text exactly or nothing happens.
            if (e.Type == "AdvanceDay")
            {
                string receivedMessage = e.ReadAs<string>();

                // Hanya client yang akan memproses ini
                if (Context.IsMainPlayer)
                    return;

                // Unsubscribing first keeps the upcoming menu change from reopening the ready
                // dialog; ExecuteNewDay is attached only when the custom dialog is open, so
                // closing it is what triggers the day change.
                if (receivedMessage == "Host Ready to Advance Day")
                {
                    _monitor.Log("[CLIENT] Host siap untuk maju ke hari berikutnya.", LogLevel.Info);

                    // **Hapus event MenuChanged sebelum menutup menu**
                    _helper.Events.Display.MenuChanged -= SendSleepStatusToHost;


                    // **Tutup ReadyCheckDialog hanya jika itu yang sedang terbuka**
                    if (Game1.activeClickableMenu is CustomReadyCheckDialog)
                    {
                        // **Pasang Event Baru**
                        _helper.Events.Display.MenuChanged += ExecuteNewDay;
                        _monitor.Log("[CLIENT] Menutup ReadyCheckDialog.", LogLevel.Info);
                        Game1.exitActiveMenu();
                    }

                }
            }
        }
        /// <summary>
        /// Any DialogueBox counts as the bed prompt here, not just the sleep question, so other
        /// dialogue boxes also install the afterDialogues callback and the sleep hook.
        /// </summary>
        public void OnMenuChanged(object sender, MenuChangedEventArgs e)
        {
            // **Deteksi jika DialogueBox baru muncul**
            if (e.NewMenu is DialogueBox)
            {
                _monitor.Log("[CLIENT] Pemain membuka menu tidur.", LogLevel.Info);
                _monitor.Log($"[CLIENT] Melakukan klik pada {Game1.activeClickableMenu} .", LogLevel.Info);

                // **Tambahkan afterDialogues untuk respons klik OK/NO**
                Game1.afterDialogues = () =>
                {
                    // Runs when the dialogue finishes; it reports a cancel and removes the hook,
                    // so a declined prompt leaves the host's count untouched by this client.
                    _helper.Multiplayer.SendMessage("inbed_cancel", "PlayerSleepStatus", new[] { ModEntry.Instance.ModManifest.UniqueID });
                    _helper.Events.Display.MenuChanged -= SendSleepStatusToHost;
                };

                // **Pasang event agar mendeteksi ReadyCheckDialog**
                _helper.Events.Display.MenuChanged += SendSleepStatusToHost;
            }
        }

        /// <summary>
        /// Method to replace dialog box with readycheck dialog box, until that closes to no menu,
        /// and sned sleep state to host as client
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendSleepStatusToHost(object sender, MenuChangedEventArgs e)
        {
            // Closed (No button or otherwise): OnReadyCheckDialogClosed reports the cancel
            if (e.OldMenu is CustomReadyCheckDialog && e.NewMenu == null)
            {
                _helper.Events.Display.MenuChanged -= SendSleepStatusToHost;
                return;
            }

            //check current menu open is readychecgdialog or not
            if (!(Game1.activeClickableMenu is CustomReadyCheckDialog))
            {
                // Replace dialog box with CustomReadyCheckDialog
                Game1.activeClickableMenu = new CustomReadyCheckDialog("Apakah kamu ingin tidur sekarang?");
            }

            // ✅ Kirim "inbed_ok" ke Host agar Host tahu ada Client yang tidur
            if (!Context.IsMainPlayer && Game1.activeClickableMenu is CustomReadyCheckDialog)
            {
                // Sent on every menu change while the hook is attached, so the host can receive
                // "inbed_ok" several times; the host ignores repeat IDs.
                _helper.Multiplayer.SendMessage("inbed_ok", "PlayerSleepStatus", new[] { ModEntry.Instance.ModManifest.UniqueID });
                _monitor.Log("[CLIENT] Mengirim status tidur ke Host.", LogLevel.Info);
                // **Deteksi jika ReadyCheckDialog ditutup**
                _helper.Events.Display.MenuChanged += OnReadyCheckDialogClosed;
            }
        }
        /// <summary>
        /// One-shot handler: it unsubscribes itself on the first menu change, whether or not that
        /// change closed the ready dialog.
        /// </summary>
        private void OnReadyCheckDialogClosed(object sender, MenuChangedEventArgs e)
        {
            // Only a close straight to no menu counts as a cancel; switching from the dialog to
            // another menu sends nothing.
            if (e.OldMenu is CustomReadyCheckDialog && e.NewMenu == null)
            {
                _monitor.Log("[CLIENT] ReadyCheckDialog ditutup.", LogLevel.Info);
                _helper.Multiplayer.SendMessage("inbed_cancel", "PlayerSleepStatus", new[] { ModEntry.Instance.ModManifest.UniqueID });
                _monitor.Log("[CLIENT] Mengirim status tidur batal ke Host.", LogLevel.Warn);
            }

            _helper.Events.Display.MenuChanged -= OnReadyCheckDialogClosed;
        }


        /// <summary>
        /// Method to exxecute new day
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecuteNewDay(object sender, MenuChangedEventArgs e)
        {
            _monitor.Log("[CLIENT] Melakukan perintah untuk maju ke hari berikutnya.", LogLevel.Info);

            // **Client hanya mengirim izin ke Host untuk melakukan `NewDay()`**
            if (!Context.IsMainPlayer && !(Game1.activeClickableMenu is DialogueBox))
            {
                // The host runs DelayedNewDay when it receives this; the local call returns early
                // on a client because DelayedNewDay checks IsMainPlayer.
                _helper.Multiplayer.SendMessage("execute_new_day", "ExecuteNewDay", new[] { ModEntry.Instance.ModManifest.UniqueID });
                ModEntry.Instance.DelayedNewDay();
            }

            // **Hapus event setelah dijalankan agar tidak berulang ulang**
            _helper.Events.Display.MenuChanged -= ExecuteNewDay;
        }
        /// <summary>
        /// Counts only non-host farmers, so with no clients online the text reads 0/0. The count
        /// requires both isInBed and a location name containing "FarmHouse".
        /// </summary>
        private void UpdateReadyCheckDialogMessage()
        {
            var players = Game1.getOnlineFarmers();

            // **Hitung jumlah pemain yang online (selain Host)**
            int totalPlayers = players.Count(p => !p.IsMainPlayer);
            int totalPlayersInBed = players.Count(p => !p.IsMainPlayer && p.isInBed.Value && p.currentLocation.Name.Contains("FarmHouse"));

            // **Perbarui `ReadyCheckDialog` agar tetap menampilkan berapa pemain yang sudah tidur**
            if (Game1.activeClickableMenu is ReadyCheckDialog readyCheck)
            {
                string updatedMessage = $"Waiting for other players to sleep... {totalPlayersInBed}/{totalPlayers}";

                // **Gunakan refleksi untuk memperbarui `message`**
                var field = typeof(ReadyCheckDialog).GetField("message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (field != null)
                {
                    field.SetValue(readyCheck, updatedMessage);
                }
            }
        }
    }

    /// <summary>
    /// Custom Readycheck dialog box class
    /// which read with sleep question but has no message when it close
    /// </summary>

    public class CustomReadyCheckDialog : ReadyCheckDialog
    {
        private string customMessage;
        private ClickableTextureComponent noButton;
        /// <summary>
        /// The message argument is only stored for draw; the base dialog always gets the fixed
        /// sleep question.
        /// </summary>
        public CustomReadyCheckDialog(string message)
            : base("Apakah kamu ingin tidur sekarang?", true, null, null)
        {
            this.customMessage = message;

            // ✅ Tambahkan Tombol "NO"
            this.noButton = new ClickableTextureComponent(
                new Rectangle(xPositionOnScreen + width / 2 - 40, yPositionOnScreen + height - 50, 80, 40),
                Game1.mouseCursors,
                new Rectangle(192, 256, 64, 64), 1f
            );
        }
        public override void draw(SpriteBatch b)
        {
            // Replaces the base draw entirely, so only the custom text, cursor and No button are
            // shown.
            Game1.drawDialogueBox(xPositionOnScreen, yPositionOnScreen, width, height, false, true);
            SpriteText.drawString(b, customMessage, xPositionOnScreen + 40, yPositionOnScreen + 80,
                                  999999, width - 80, 999999, 1f, 0.88f, false);

            // ✅ Gambar Kursor secara permanen
            this.drawMouse(b);
            this.noButton.draw(b); // ✅ Gambar tombol "NO"

        }
        /// <summary>
        /// The base click handling runs first, so a click also reaches ReadyCheckDialog before the
        /// No-button test.
        /// </summary>
        public override void receiveLeftClick(int x, int y, bool playSound = true)
        {
            // ✅ Deteksi klik pada tombol "NO"
            base.receiveLeftClick(x, y, playSound);
            if (noButton.containsPoint(x, y))
            {
                Game1.exitActiveMenu();
                Game1.addHUDMessage(new HUDMessage("Kamu batal tidur!", 2));
                // The host takes the player off its sleeping list.
                ModEntry.Instance.Helper.Multiplayer.SendMessage("inbed_cancel", "PlayerSleepStatus", new[] { ModEntry.Instance.ModManifest.UniqueID });
                ModEntry.Instance.Monitor.Log("[DIALOG] Pemain memilih NO", LogLevel.Info);
            }

        }
    }
}
