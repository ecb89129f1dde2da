// Stand-in for the game, which can't be had here: only the members that the mod calls. It
// computes nothing for the mod; what the real game would show on screen, it prints.
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StardewValley.BellsAndWhistles;
using StardewValley.Menus;

namespace StardewValley
{
    public class Game1
    {
        public static Game1 game1 = new();
        public static int timeOfDay;
        public static ChatBox chatBox = new();
        public static IClickableMenu activeClickableMenu;
        public static Action afterDialogues;
        public static Texture2D mouseCursors;
        internal static int day;
        internal static bool timePasses;
        internal static List<Farmer> onlineFarmers = new();

        public bool IsSaving { get; }

        public static List<Farmer> getOnlineFarmers() => onlineFarmers;

        public static void shouldTimePass(bool pass) => timePasses = pass;

        /// <summary>
        /// NewDay here only bumps the day and resets the clock to 600 at once, ignoring the pause.
        /// The game's NewDay starts its whole overnight transition.
        /// </summary>
        public static void NewDay(float timeToPause)
        {
            day++;
            timeOfDay = 600;
            Console.WriteLine($"[game] day {day} begins");
        }

        public static void addHUDMessage(HUDMessage message) => Console.WriteLine($"[HUD] {message.message}");

        public static void exitActiveMenu() => activeClickableMenu = null;

        public static void drawDialogueBox(int x, int y, int width, int height, bool speaker, bool drawOnlyBox)
            => Console.WriteLine($"[draw] dialogue box at {x},{y} size {width}x{height}");
    }

    public class ChatBox
    {
        public void addMessage(string message, Color color) => Console.WriteLine($"[chat] {message}");
    }

    public class HUDMessage
    {
        public string message;

        public HUDMessage(string message, int whatType) => this.message = message;
    }

    public class Farmer
    {
        public long UniqueMultiplayerID;
        public StrongBox<bool> isInBed = new();
        public GameLocation currentLocation;

        public bool IsMainPlayer => UniqueMultiplayerID == 1;
    }

    public class GameLocation
    {
        public string Name;
    }
}

namespace StardewValley.Menus
{
    public abstract class IClickableMenu
    {
        public int xPositionOnScreen, yPositionOnScreen, width, height;

        public virtual void draw(SpriteBatch b) { }

        public void drawMouse(SpriteBatch b) => Console.WriteLine("[draw] cursor");

        public virtual void receiveLeftClick(int x, int y, bool playSound = true) { }
    }

    public class DialogueBox : IClickableMenu { }

    public class ReadyCheckDialog : IClickableMenu
    {
        private string message = "";

        /// <summary>
        /// The constructor ignores all its arguments and fixes the dialog at 440,260 with size
        /// 400x200 and empty text. The game's ReadyCheckDialog uses the check name and callbacks to
        /// mark the local player ready and to react to confirm or cancel.
        /// </summary>
        public ReadyCheckDialog(string checkName, bool allowCancel, Action<Farmer> onConfirm, Action<Farmer> onCancel)
            => (xPositionOnScreen, yPositionOnScreen, width, height) = (440, 260, 400, 200);

        public override void draw(SpriteBatch b)
            => SpriteText.drawString(b, message, xPositionOnScreen + 40, yPositionOnScreen + 80, 999999, width - 80, 999999, 1f, 0.88f, false);
    }

    public class ClickableTextureComponent
    {
        private readonly Rectangle bounds;

        public ClickableTextureComponent(Rectangle bounds, Texture2D texture, Rectangle sourceRect, float scale) => this.bounds = bounds;

        public bool containsPoint(int x, int y) => bounds.Contains(x, y);

        public void draw(SpriteBatch b) => Console.WriteLine($"[draw] button {bounds}");
    }
}

namespace StardewValley.BellsAndWhistles
{
    public static class SpriteText
    {
        public static void drawString(SpriteBatch b, string s, int x, int y, int characterPosition, int width, int height, float alpha, float layerDepth, bool junimoText)
            => Console.WriteLine($"[draw] text {s}");
    }
}
