// Stand-in for the console's LIVE services (XNA's GamerServices), which MonoGame does not have:
// the Guide's trial mode, marketplace and message boxes, and the signed-in profiles. The game is
// unpaid and no profile is ever signed in. The message box is written to the console and is
// answered with the controller it was shown for.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            Guide.Poll();
        }
    }

    public static class Guide
    {
        static MessageBox box;

        /// <summary>Only a test's own call may set the full version.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static bool IsVisible { get { return box != null; } }

        /// <summary>Unlocks nothing: no purchase can be made here.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace is not available.");
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            if (box != null) throw new InvalidOperationException("A message box is already showing.");
            box = new MessageBox
            {
                Player = player,
                Buttons = new List<string>(buttons),
                Focus = focusButton,
                Previous = GamePad.GetState(player),
                Callback = callback,
                AsyncState = state
            };
            Console.WriteLine("[" + icon + "] " + title + ": " + text);
            for (int a = 0; a < box.Buttons.Count; a++) Console.WriteLine("  " + (a + 1) + ". " + box.Buttons[a]);
            return box;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBox)result).Choice;
        }

        /// <summary>
        /// Reads the box's controller: D-pad up/down moves the focus, A picks, B cancels. Only a
        /// press made while the box is open counts, and the box closes once that press is let go.
        /// </summary>
        internal static void Poll()
        {
            if (box == null) return;
            GamePadState now = GamePad.GetState(box.Player), before = box.Previous;
            box.Previous = now;

            if (box.Answered)
            {
                if (now.Buttons.A == ButtonState.Released && now.Buttons.B == ButtonState.Released) Close();
            }
            else if (now.DPad.Up == ButtonState.Pressed && before.DPad.Up == ButtonState.Released && box.Focus > 0) Console.WriteLine("  > " + box.Buttons[--box.Focus]);
            else if (now.DPad.Down == ButtonState.Pressed && before.DPad.Down == ButtonState.Released && box.Focus < box.Buttons.Count - 1) Console.WriteLine("  > " + box.Buttons[++box.Focus]);
            else if (now.Buttons.A == ButtonState.Pressed && before.Buttons.A == ButtonState.Released) Answer(box.Focus);
            else if (now.Buttons.B == ButtonState.Pressed && before.Buttons.B == ButtonState.Released) Answer(null);
        }

        static void Answer(int? choice)
        {
            box.Answered = true;
            box.Choice = choice;
            Console.WriteLine(choice == null ? "  cancelled" : "  picked " + box.Buttons[choice.Value]);
        }

        static void Close()
        {
            MessageBox answered = box;
            box = null;
            answered.IsCompleted = true;
            answered.Done.Set();
            if (answered.Callback != null) answered.Callback(answered);
        }

        class MessageBox : IAsyncResult
        {
            public PlayerIndex Player;
            public List<string> Buttons;
            public int Focus;
            public int? Choice;
            public bool Answered;
            public GamePadState Previous;
            public AsyncCallback Callback;
            public ManualResetEvent Done = new ManualResetEvent(false);

            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get { return Done; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get; set; }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    public class SignedInGamer
    {
        public bool IsSignedInToLive { get; internal set; }
        public GamerPrivileges Privileges { get; internal set; }
    }

    public class SignedInGamerCollection
    {
        /// <summary>No profile is signed in on any pad.</summary>
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public static class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }
}
