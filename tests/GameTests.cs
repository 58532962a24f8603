/*
 * Drives the game through scripted playthroughs, one per xUnit fact, each checking one behaviour
 * from start-up to the end of a round. Every scenario is an iterator that Play.Run steps through.
 * It yields Play helpers (Menu, Press, Until, Frames, Settled, Ceiling, Dream, NewGame, Sleep) to
 * wait or give input, or null to let one frame pass. Between yields it reads game fields by name
 * through the Play indexer and drives the pad through p.Pad. Guide.SimulateTrialMode is static, so
 * once a scenario sets it false, the rest of that scenario runs as the full game.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using A_Killers_Dream;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>One test a job, each through the game as Program starts it.</summary>
    public class GameTests
    {
        [Fact]
        public void Start_shows_loading_then_splash_then_press_start()
        {
            // Play.Run's result is expected to be true here and in every other test except the
            // back-twice case.
            Assert.True(Play.Run(Start));
        }

        static IEnumerable Start(Play p)
        {
            Assert.Equal("Load", p.State);
            // The game starts in Load and must pass through Splash before the title, which waits
            // up to 300 for the press-start prompt.
            yield return p.Until(() => p.State == "Splash");
            yield return p.Until(() => p.State == "Title", 300);
            Assert.True((bool)p["Press_Start"]);
        }

        [Fact]
        public void Start_takes_the_pad_and_back_returns_then_exits()
        {
            // This is the only test that expects Run to report false; the script ends with a
            // second Back and 60 idle frames.
            Assert.False(Play.Run(BackTwice));
        }

        static IEnumerable BackTwice(Play p)
        {
            yield return p.Menu();
            // After Menu, the pad that pressed Start is recorded as index 0.
            Assert.Equal(0, (int)p["Primary_Pad"]);
            // The first Back leaves the menu for the press-start prompt; the second Back is given
            // at that prompt.
            yield return p.Press(Buttons.Back);
            Assert.True((bool)p["Press_Start"]);
            yield return p.Press(Buttons.Back);
            yield return p.Frames(60);
        }

        [Fact]
        public void How_to_play_has_no_continue_and_back_returns()
        {
            Assert.True(Play.Run(HowToPlay));
        }

        static IEnumerable HowToPlay(Play p)
        {
            yield return p.Menu();
            yield return p.Press(Buttons.X);
            yield return p.Until(() => p.State == "Help");
            yield return p.Settled();
            // Help opened from the title, not from play, so Help_From_Play is false.
            Assert.False((bool)p["Help_From_Play"]);
            // A has no continue action here: after 40 frames the state is still Help.
            yield return p.Press(Buttons.A);
            yield return p.Frames(40);
            Assert.Equal("Help", p.State);
            yield return p.Press(Buttons.Back);
            yield return p.Until(() => p.State == "Title");
        }

        [Fact]
        public void Intro_plays_its_voice_lines_in_order()
        {
            Assert.True(Play.Run(Intro));
        }

        static IEnumerable Intro(Play p)
        {
            yield return p.NewGame();
            var detective = (Cue[])p["Detective"];
            var doctor = (Cue[])p["Doctor"];
            // Detective and doctor lines alternate across the six intro scenes, each scene mapped
            // to the cue expected to be playing when it begins.
            var lines = new Dictionary<scene, Cue>
            {
                { scene.Intro1a, detective[0] }, { scene.Intro1b, doctor[0] }, { scene.Intro1c, detective[1] },
                { scene.Intro2a, doctor[1] }, { scene.Intro2b, detective[2] }, { scene.Intro3, doctor[2] }
            };
            var seen = new List<scene>();
            // Each frame records a scene only when it differs from the last one recorded, so the
            // list ends as the order of scene changes; the loop stops once Ceiling is reached.
            for (int frame = 0; seen.LastOrDefault() != scene.Ceiling; frame++)
            {
                // Caps the loop so a stuck intro fails instead of running forever.
                Assert.True(frame < 100000);
                var now = (scene)p["Scene"];
                if (seen.Count == 0 || seen.Last() != now)
                {
                    seen.Add(now);
                    if (now != scene.Ceiling) Assert.True(lines[now].IsPlaying, now + "'s line is not playing");
                }
                yield return null;
            }
            Assert.Equal(new[] { scene.Intro1a, scene.Intro1b, scene.Intro1c, scene.Intro2a, scene.Intro2b, scene.Intro3, scene.Ceiling }, seen);
        }

        [Fact]
        public void Ceiling_needs_the_trigger_held_fully_for_120_frames()
        {
            Assert.True(Play.Run(FallAsleep));
        }

        static IEnumerable FallAsleep(Play p)
        {
            yield return p.Ceiling();
            // Holding the trigger for 60 frames and then releasing must not count toward sleep:
            // the timer is back at 120 and the player is still awake.
            p.Pad.Held = Buttons.RightTrigger;
            yield return p.Frames(60);
            p.Pad.Held = 0;
            yield return p.Frames(5);
            Assert.Equal(120, (int)p["Sleep_Timer"]);
            Assert.True((bool)p["Is_Awake"]);
            p.Pad.Held = Buttons.RightTrigger;
            int held = 0;
            // Counts frames of continuous holding until Is_Awake turns false; the range 120 to 126
            // allows a few frames beyond the 120-frame timer.
            for (; (bool)p["Is_Awake"] && held < 200; held++) yield return null;
            Assert.InRange(held, 120, 126);
        }

        [Fact]
        public void Dream_shows_the_killers_letters_and_wakes_to_the_guess()
        {
            Assert.True(Play.Run(Dream));
        }

        static IEnumerable Dream(Play p)
        {
            yield return p.Ceiling();
            yield return p.Sleep();
            var nightmare = (nightmare)p["Nightmare"];
            var letters = (Texture2D[])p["image_symbol_letter"];
            string killer = (string)p["Killer_Name"];
            // The nightmare shows twice as many symbols as the killer's name has letters, and each
            // name letter's texture is among them. The index c - 'A' assumes an upper-case A–Z
            // name.
            Assert.Equal(2 * killer.Length, nightmare.Symbols.Length);
            foreach (char c in killer) Assert.Contains(letters[c - 'A'], nightmare.Symbols);
            bool shown = false;
            for (int frame = 0; !(bool)p["Guess_Killer"]; frame++)
            {
                Assert.True(frame < 5000);
                // Records whether Fast_Delay reached its maximum at least once before guessing
                // starts.
                shown |= nightmare.Fast_Delay == nightmare.Fast_Delay_Max;
                yield return null;
            }
            Assert.True(shown);
            Assert.True((bool)p["Is_Awake"]);
            // player is read through dynamic to reach its State without naming its type.
            Assert.Equal("Stopped", ((dynamic)p["player"]).State.ToString());
        }

        [Fact]
        public void Guess_wraps_asks_the_trial_to_unlock_and_judges_the_full_game()
        {
            Assert.True(Play.Run(Guess));
        }

        static IEnumerable Guess(Play p)
        {
            yield return p.Ceiling();
            yield return p.Dream();
            // The 5×5 name grid wraps both ways. From (0,0), Up gives (0,4) and Left gives (4,4).
            // Right then gives (0,4) and Down gives (0,0).
            yield return p.Press(Buttons.DPadUp);
            Assert.Equal(new Vector2(0, 4), (Vector2)p["Selected_Name"]);
            yield return p.Press(Buttons.DPadLeft);
            Assert.Equal(new Vector2(4, 4), (Vector2)p["Selected_Name"]);
            yield return p.Press(Buttons.DPadRight);
            yield return p.Press(Buttons.DPadDown);
            Assert.Equal(Vector2.Zero, (Vector2)p["Selected_Name"]);

            // Still in trial mode, picking a name opens the Guide. Dismissing it with A leaves
            // neither Win nor Lose set.
            yield return p.Press(Buttons.A);
            yield return p.Until(() => Guide.IsVisible);
            yield return p.Press(Buttons.A);
            Assert.False(Guide.IsVisible);
            Assert.False((bool)p["Win"] || (bool)p["Lose"]);

            yield return p.Press(Buttons.B);
            Assert.False((bool)p["Guess_Killer"]);
            // Turning off simulated trial mode lets the next guess be judged. A wrong pick sets
            // Lose and A returns to the title; a new round with the right pick sets Win.
            Guide.SimulateTrialMode = false;
            yield return p.Dream();
            yield return Pick(p, false);
            Assert.True((bool)p["Lose"]);
            yield return p.Press(Buttons.A);
            yield return p.Until(() => p.State == "Title");

            yield return p.Ceiling();
            yield return p.Dream();
            yield return Pick(p, true);
            Assert.True((bool)p["Win"]);
        }

        /// <summary>Moves to the killer's name, or to another, and picks it.</summary>
        static IEnumerable Pick(Play p, bool killer)
        {
            // Names is read as a 5×5 grid in row order, so column is index % 5 and row is index /
            // 5. For example, index 13 gives 3 Right presses and 2 Down presses. For a wrong pick,
            // index 24 moves to 0.
            var names = (string[])p["Names"];
            int index = System.Array.IndexOf(names, (string)p["Killer_Name"]);
            if (!killer) index = (index + 1) % 25;
            // The moves count from the top-left cell, so they land on the chosen index only when
            // the cursor starts at Vector2.Zero.
            for (int a = 0; a < index % 5; a++) yield return p.Press(Buttons.DPadRight);
            for (int a = 0; a < index / 5; a++) yield return p.Press(Buttons.DPadDown);
            yield return p.Press(Buttons.A);
        }

        [Fact]
        public void Haunted_house_asks_the_trial_to_unlock_and_chains_dreams()
        {
            Assert.True(Play.Run(HauntedHouse));
        }

        static IEnumerable HauntedHouse(Play p)
        {
            yield return p.Menu();
            // In trial mode, B at the title opens the Guide and the state stays Title; after
            // unlocking, B leads through Help into Play.
            yield return p.Press(Buttons.B);
            yield return p.Until(() => Guide.IsVisible);
            Assert.Equal("Title", p.State);
            yield return p.Press(Buttons.A);
            Guide.SimulateTrialMode = false;
            yield return p.Press(Buttons.B);
            yield return p.Until(() => p.State == "Help");
            yield return p.Settled();
            yield return p.Press(Buttons.A);
            yield return p.Until(() => p.State == "Play");
            // This mode starts already asleep in dream phase 1.
            Assert.False((bool)p["Is_Awake"]);
            Assert.Equal(1, (int)p["Dream_Phase"]);
            // The dream must advance to phase 2 within 5000, without guessing and without waking.
            yield return p.Until(() => (bool)p["Guess_Killer"] || (int)p["Dream_Phase"] == 2, 5000);
            Assert.False((bool)p["Guess_Killer"]);
            Assert.False((bool)p["Is_Awake"]);
        }

        [Fact]
        public void Showcase_scrolls_round_the_covers_and_zooms()
        {
            Assert.True(Play.Run(Showcase));
        }

        static IEnumerable Showcase(Play p)
        {
            yield return p.Menu();
            yield return p.Press(Buttons.Y);
            yield return p.Until(() => p.State == "MIROVIA");
            yield return p.Settled();
            var showcase = (MovementState)p["MIROVIA"];
            // The showcase opens on cover 12 of 24. Holding Right must wrap from 23 to 0, and
            // holding Left must wrap from 0 back to 23.
            Assert.Equal(12, showcase.Image);
            p.Pad.Held = Buttons.DPadRight;
            yield return p.Until(() => showcase.Image == 0, 400);
            p.Pad.Held = Buttons.DPadLeft;
            yield return p.Until(() => showcase.Image == 23, 100);
            p.Pad.Held = 0;
            // Input is given only after the scroll movement finishes.
            yield return p.Until(() => showcase.Move_Duration == 0);

            // A zooms in until Zoom_Timer reaches its maximum, and B zooms back to 0.
            yield return p.Press(Buttons.A);
            yield return p.Until(() => showcase.Zoom_Timer == showcase.Zoom_Timer_Max);
            yield return p.Press(Buttons.B);
            yield return p.Until(() => showcase.Zoom_Timer == 0);
            yield return p.Press(Buttons.A);
            // Back pressed right after A cancels the zoom instead of leaving; only a second Back
            // returns to the title.
            yield return p.Press(Buttons.Back);
            Assert.False(showcase.Is_Zoomed);
            Assert.Equal("MIROVIA", p.State);
            yield return p.Until(() => showcase.Zoom_Timer == 0);
            yield return p.Press(Buttons.Back);
            yield return p.Until(() => p.State == "Title");
        }

        [Fact]
        public void Back_in_play_pauses_the_voice_and_asks_to_quit()
        {
            Assert.True(Play.Run(Quit));
        }

        static IEnumerable Quit(Play p)
        {
            yield return p.NewGame();
            yield return p.Settled();
            var line = ((Cue[])p["Detective"])[0];
            // Back during play opens a quit prompt and pauses the playing detective line; B closes
            // it and the line resumes.
            yield return p.Press(Buttons.Back);
            Assert.True(Guide.IsVisible);
            Assert.Equal("QUIT GAME?", ((error)p["Error"]).Text);
            Assert.True(line.IsPaused);
            yield return p.Press(Buttons.B);
            Assert.False(Guide.IsVisible);
            Assert.False(line.IsPaused);
            yield return p.Press(Buttons.Back);
            // Confirming with A straight away keeps the game in Play; moving down before A leads
            // back to the title.
            yield return p.Press(Buttons.A);
            Assert.False(Guide.IsVisible);
            yield return p.Frames(40);
            Assert.Equal("Play", p.State);
            yield return p.Press(Buttons.Back);
            yield return p.Press(Buttons.DPadDown);
            yield return p.Press(Buttons.A);
            yield return p.Until(() => p.State == "Title");
        }

        [Fact]
        public void A_lost_controller_is_reported()
        {
            Assert.True(Play.Run(Disconnect));
        }

        static IEnumerable Disconnect(Play p)
        {
            yield return p.Ceiling();
            // Detaching the pad raises the Guide with a disconnection error. After reattaching and
            // waiting 5 frames, A dismisses it and play continues.
            p.Pad.Detach();
            yield return p.Until(() => Guide.IsVisible);
            Assert.Equal("CONTROLLER 1 DISCONNECTED", ((error)p["Error"]).Title);
            p.Pad.Attach();
            yield return p.Frames(5);
            yield return p.Press(Buttons.A);
            Assert.False(Guide.IsVisible);
            Assert.Equal("Play", p.State);
        }

        [Fact]
        public void New_game_board_holds_the_killer_among_25_different_names()
        {
            Assert.True(Play.Run(Board));
        }

        static IEnumerable Board(Play p)
        {
            yield return p.Ceiling();
            var names = (string[])p["Names"];
            // All 25 names are distinct and one of them is the killer's.
            Assert.Equal(25, names.Distinct().Count());
            Assert.Contains((string)p["Killer_Name"], names);
        }

        [Fact]
        public void Input_waits_for_the_fade()
        {
            Assert.True(Play.Run(Fade));
        }

        static IEnumerable Fade(Play p)
        {
            yield return p.Menu();
            yield return p.Press(Buttons.X);
            // Straight after X, Fade and FadeTarget are not both zero, so a fade is under way; the
            // Y pressed during it is ignored and the state settles on Help.
            Assert.NotEqual(0, (int)p["FadeTarget"] + (int)p["Fade"]);
            yield return p.Press(Buttons.Y);
            yield return p.Until(() => p.State == "Help");
            yield return p.Settled();
            Assert.Equal("Help", p.State);
        }
    }
}
