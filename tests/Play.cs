using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using A_Killers_Dream;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs Game1 as Program does and steps a script once a frame. A script yields null to wait a
    /// frame, or another script to run it first.
    /// </summary>
    sealed class Play : GameComponent
    {
        public readonly Game1 Game1;
        public readonly VirtualGamePad Pad;
        readonly Stack<IEnumerator> steps = new Stack<IEnumerator>();
        Exception failure;
        bool finished;

        Play(Game1 game, VirtualGamePad pad) : base(game)
        {
            Game1 = game;
            Pad = pad;
        }

        /// <summary>Returns true when the script ran to its end, false when the game exited first.</summary>
        public static bool Run(Func<Play, IEnumerable> script, bool trial = true)
        {
            Guide.SimulateTrialMode = trial;
            // The sounds of an earlier game are finalized now, before this game opens the audio
            // device: finalized later, they stop this game's sounds.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            try
            {
                using Game1 game = new Game1();
                var pad = new VirtualGamePad(game);
                game.Components.Add(pad);
                var play = new Play(game, pad);
                play.steps.Push(script(play).GetEnumerator());
                game.Components.Add(play);
                game.IsFixedTimeStep = false;
                game.Run();
                if (play.failure != null) ExceptionDispatchInfo.Capture(play.failure).Throw();
                return play.finished;
            }
            finally
            {
                // MonoGame runs one game a process: the next game opens the audio device anew, and
                // leaves the GL context of the closed window alone.
                typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
                ((IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            }
        }

        public override void Update(GameTime gameTime)
        {
            try
            {
                while (steps.Count > 0)
                {
                    if (!steps.Peek().MoveNext()) { steps.Pop(); continue; }
                    if (steps.Peek().Current is IEnumerable inner) { steps.Push(inner.GetEnumerator()); continue; }
                    return;
                }
                finished = true;
            }
            catch (Exception e) { failure = e; }
            Game.Exit();
        }

        public object this[string field]
        {
            get { return typeof(Game1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game1); }
        }

        public string State { get { return this["State"].ToString(); } }

        public IEnumerable Frames(int count)
        {
            for (int a = 0; a < count; a++) yield return null;
        }

        /// <summary>Waits until the condition holds, for at most the given frames.</summary>
        public IEnumerable Until(Func<bool> condition, int most = 600)
        {
            for (int a = 0; !condition(); a++)
            {
                if (a == most) throw new TimeoutException("still waiting after " + most + " frames");
                yield return null;
            }
        }

        /// <summary>Waits until no fade runs and the game reads input again.</summary>
        public IEnumerable Settled()
        {
            return Until(() => (int)this["Fade"] == 0 && (int)this["FadeTarget"] == 0);
        }

        /// <summary>Holds the buttons long enough for the game to read them, then lets go.</summary>
        public IEnumerable Press(Buttons buttons)
        {
            Pad.Held = buttons;
            yield return Frames(4);
            Pad.Held = 0;
            yield return Frames(4);
        }

        /// <summary>From the start to the title menu.</summary>
        public IEnumerable Menu()
        {
            yield return Until(() => State == "Title");
            yield return Settled();
            yield return Press(Buttons.Start);
            Assert.False((bool)this["Press_Start"]);
        }

        /// <summary>From the start to the intro of a new game.</summary>
        public IEnumerable NewGame()
        {
            yield return Menu();
            yield return Press(Buttons.A);
            yield return Until(() => State == "Help");
            yield return Settled();
            yield return Press(Buttons.A);
            yield return Until(() => State == "Play");
        }

        /// <summary>From the start to the ceiling: a new game with the intro skipped.</summary>
        public IEnumerable Ceiling()
        {
            yield return NewGame();
            yield return Settled();
            yield return Press(Buttons.A);
            Assert.Equal(scene.Ceiling, (scene)this["Scene"]);
        }

        /// <summary>Holds the right trigger until the dream starts.</summary>
        public IEnumerable Sleep()
        {
            Pad.Held = Buttons.RightTrigger;
            yield return Until(() => !(bool)this["Is_Awake"], 200);
            Pad.Held = 0;
        }

        /// <summary>Falls asleep, then waits for the guess.</summary>
        public IEnumerable Dream()
        {
            yield return Sleep();
            yield return Until(() => (bool)this["Guess_Killer"], 5000);
            yield return Settled();
        }
    }
}
