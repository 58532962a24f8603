/*
 * Runs the game as a frame-driven screen state machine: Update passes input to the navigation
 * method of the current state, and Draw renders the matching screen in one SpriteBatch pass.
 * FadeTo only records a target state. FadeScreen, run from Draw, darkens to black, switches State,
 * calls that state's setup and fades back, and navigation stays frozen until it finishes. Play
 * alternates between an awake part (voiced intro, ceiling, name grid) and timed nightmare phases
 * that flash shuffled images with the letters of the killer's name hidden among decoy symbols.
 * Error_Call queues a message box that Error_Show runs at the top of Update, blocking navigation
 * while it is open.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace A_Killers_Dream
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Pad state read at the start of each navigation method. Awake_Draw also reads its right
        /// trigger to place the eyelids, so Draw sees whatever the last Update stored here.
        /// </summary>
        GamePadState Control;

        /// <summary>
        /// Screens the game can show. Load is the start state, and Play covers both the awake part
        /// and the nightmare part, chosen by Is_Awake.
        /// </summary>
        enum state { Load, Title, Play, Splash, Help, MIROVIA };
        /// <summary>
        /// TargetState holds where the running fade will land. FadeScreen copies it into State at
        /// full black; only Init_Title and Init_Level also write State, each with its own value.
        /// </summary>
        state State = state.Load, TargetState;

        /// <summary>
        /// Pending message box request. While its Show flag is set, Update runs Error_Show and
        /// skips all screen navigation.
        /// </summary>
        error Error = new error();

        #region Declare Resources
        SpriteFont Font, Font_Large;

        AudioEngine MyAudioEngine;
        WaveBank MyWaveBank;
        SoundBank MySoundBank;

        Texture2D
            image_title, image_help, image_box,
            image_mirovia_bar, image_mirovia_back, image_mirovia_arrow, image_mirovia_controls, image_mirovia_logo, image_mirovia_coin,
            image_control_a, image_control_b, image_control_x, image_control_y, image_control_back;
        #endregion
        #region Screen Effects
        /// <summary>
        /// Edge latches shared by all screens. Each is set when a press is acted on and cleared
        /// once the button is seen released, so a held button triggers once and a press carried
        /// across a screen change is not reused. For example, Help_Nav sets Back_Pressed before
        /// fading to Title, so the same held Back does not also drop the title back to PRESS START.
        /// </summary>
        bool
            Back_Pressed, A_Pressed, B_Pressed;

        /// <summary>
        /// Primary_Pad is the pad index (0 to 3) that pressed Start, and it is the only pad read
        /// after that. Fade is the alpha of the black overlay (0 to 255); FadeTarget is 255 while
        /// fading out and 0 otherwise. Splash_Counter counts updates spent on the splash screen.
        /// </summary>
        int
            Primary_Pad = 0,
            Fade = 0, FadeTarget = 0,
            Splash_Counter = 0;
        /// <summary>
        /// Phase in radians, kept between 0 and 2π, that makes the PRESS START text grow and
        /// shrink.
        /// </summary>
        float Pulse = 0;

        /// <summary>
        /// Coin rotation in degrees, 0 to 359, stepped once per update on the splash and MIROVIA
        /// screens and converted to radians when drawn.
        /// </summary>
        float Coin;
        #endregion

        #region Techno
        /// <summary>
        /// Looping video drawn faintly over each nightmare; videoTexture keeps the last frame taken
        /// from the player.
        /// </summary>
        Video video;
        VideoPlayer player = new VideoPlayer();
        /// <summary>
        /// Current step of the voiced intro. Awake_Nav moves it from Intro1a through Intro3 and
        /// then to Ceiling, where sleeping and guessing happen.
        /// </summary>
        scene Scene = scene.Intro1a;
        Texture2D
            videoTexture,
            image_ceiling, image_intro1, image_intro2, image_intro3, image_intro4, image_namepick,
            image_akd,
            image_haunted_house;
        /// <summary>
        /// Ambience is replaced with a new cue for each nightmare phase; Heartbeat plays under the
        /// title screen.
        /// </summary>
        Cue Ambience, Heartbeat;
        AudioCategory VolumeMusic;
        /// <summary>
        /// Three detective and three doctor voice lines, fetched as "The Cell_Detective 01" to "03"
        /// and "The Cell_Doctor 01" to "03". The intro plays them in alternation, detective first.
        /// </summary>
        Cue[] Detective = new Cue[3];
        Cue[] Doctor = new Cue[3];

        /// <summary>
        /// Durations counted in updates: the right trigger must be held fully for 120 updates to
        /// fall asleep, a nightmare lasts 4800 updates, and the ceiling waits 300 updates with open
        /// eyes before an automatic blink.
        /// </summary>
        const int
            Sleep_Timer_Max = 120,
            Nightmare_Timer_Max = 4800,
            Blink_Counter_Max = 300;
        /// <summary>
        /// Updates over which the nightmare video fades in, from alpha 0 to 64.
        /// </summary>
        const float
            Video_Fade_Max = 60;

        #region Difficulty
        /// <summary>
        /// Play-screen flags. Waking_Up drives the eye-opening after a nightmare, and Guess_Killer
        /// switches the ceiling to the name grid. Win and Lose hold the verdict, Is_Blinking and
        /// Blink_Close run a blink, and No_Peeking hides the ceiling text while the trigger is
        /// held. Help_From_Play marks a Help visit that leads on to Play.
        /// </summary>
        bool
            Waking_Up = false,
            Guess_Killer = false,
            Move_Pressed = false,
            Win = false,
            Lose = false,
            Is_Blinking = false,
            Blink_Close = false,
            No_Peeking = false,
            Haunted_House_Mode = false,
            Help_From_Play = false;

        /// <summary>
        /// Per-phase nightmare state, replaced with a new object by every Init_Phase.
        /// </summary>
        nightmare Nightmare;

        /// <summary>
        /// Dream_Phase counts the nightmares started since Init_Level: 0 before the first, then 1
        /// to 6. It selects the image set and ambience, and while it is below 6 the player may go
        /// back to dreaming instead of guessing.
        /// </summary>
        int Dream_Phase,
            Symbols_Max,
            Sleep_Timer, Nightmare_Timer,
            Blink_Counter;

        /// <summary>
        /// Grid cell picked on the name grid: X is the column and Y the row, each 0 to 4, and the
        /// name is Names[Y * 5 + X].
        /// </summary>
        Vector2 Selected_Name;
        /// <summary>
        /// Eyelid closure values run from 0 (open) to 1 (closed). Wake_Counter shrinks from 1 after
        /// a nightmare and Blink_Y runs a blink; Video_Fade counts down from Video_Fade_Max.
        /// </summary>
        float
            Wake_Counter,
            Blink_Y, Video_Fade;
        /// <summary>
        /// Pan offset in pixels: horizontal for the first two intro images, vertical for the third.
        /// </summary>
        float Intro_Move;

        /// <summary>
        /// Name the player must find; always one of the 25 entries of Names.
        /// </summary>
        string Killer_Name;
        #endregion
        #endregion

        #region BraroZo
        /// <summary>
        /// Press_Start is true while the title waits for Start. Load_Wait delays the blocking
        /// content load by three updates, so LOADING has been drawn before it starts.
        /// </summary>
        bool Press_Start = true;
        int Load_Wait = 3;
        Color Text_Color = Color.White;
        /// <summary>
        /// Chooses between Awake_Nav/Awake_Draw and Nightmare_Nav/Nightmare_Draw inside the Play
        /// state.
        /// </summary>
        bool Is_Awake = true;
        /// <summary>
        /// Scroll, zoom and layout state of the MIROVIA cover browser.
        /// </summary>
        MovementState MIROVIA = new MovementState();
        #endregion

        #region Declare Arrays

        Texture2D
            image_eyelid, image_room, image_select, image_helpbar,
            image_end;

        /// <summary>
        /// The current phase's images, split by its flag array into Fast (flashed briefly) and Slow
        /// (drifting behind). Init_Phase shuffles each list.
        /// </summary>
        List<Texture2D> Fast, Slow;

        /// <summary>
        /// One caption per cover. MIROVIA_Draw indexes it with the same value as image_covers, so
        /// both must keep 24 entries in the same order.
        /// </summary>
        string[]
            Titles = new string[]
            {
                "A Killer's Dream",
                "Crisis Nuclear Holocaust",
                "Mirror",
                "Advanced Rock Paper Scissors",
                "Arrow Run",
                "Bed Time Nursery Rhymes",
                "Blow",
                "Cassie's Corner",
                "Drop Zone",
                "Head Shot",
                "Head Shot 2",
                "Johnny's Minefield",
                "Johnny's Skydiving Lessons",
                "Reef Rave",
                "The Drinking Game",
                "The Headsman",
                "Wacky Water Fun",
                "War: The Card Game Advanced",
                "Who Did I Date Last Night?",
                "Don't Be Nervous Talking To Girls",
                "Hotel Danger",
                "Boom Chick Chick",
                "Mind Warp",
                "Murder On Snake Road"
            };

        #region Dream Arrays
        #region Parameters
        /// <summary>
        /// Pool from which Init_Level draws 25 distinct names. Every entry uses only the letters A
        /// to Z, which Nightmare_Find_Letter can map. Names holds the 25 picks shown in the 5 by 5
        /// grid.
        /// </summary>
        string[]
            Master_Names = new string[]
            {
                "JACOB", "MICHAEL", "ETHAN", "JOSHUA", "DANIEL", "ALEXANDER", "ANTHONY", "WILLIAM", "CHRIS",
                "MATTHEW", "JAYDEN", "ANDREW", "JOSEPH", "DAVID", "NOAH", "AIDEN", "JAMES", "RYAN", "LOGAN",
                "JOHN", "NATHAN", "ELIJAH", "CHRISTIAN", "GABRIEL", "BENJAMIN", "JONATHAN", "TYLER", "SAMUEL",
                "NICHOLAS", "GAVIN", "DYLAN", "JACKSON", "BRANDON", "CALEB", "MASON", "ANGEL", "ISAAC",
                "EVAN", "JACK", "KEVIN", "JOSE", "ISAIAH", "LUKE", "LANDON", "JUSTIN", "LUCAS", "ZACHARY",
                "JORDAN", "ROBERT", "AARON", "BRAYDEN", "THOMAS", "CAMERON", "HUNTER", "AUSTIN", "ADRIAN",
                "CONNOR", "OWEN", "AIDAN", "JASON", "JULIAN", "WYATT", "CHARLES", "LUIS", "CARTER", "JUAN",
                "CHASE", "DIEGO", "JEREMIAH", "BRODY", "XAVIER", "ADAM", "CARLOS", "SEBASTIAN", "LIAM",
                "HAYDEN", "NATHANIEL", "HENRY", "JESUS", "IAN", "TRISTAN", "BRYAN", "SEAN", "COLE", "ALEX",
                "ERIC", "BRIAN", "JADEN", "CARSON", "BLAKE", "AYDEN", "COOPER", "DOMINIC", "BRADY", "CADEN",
                "JOSIAH", "KYLE", "COLTON", "KADEN", "ELI", "MIGUEL", "ANTONIO", "PARKER", "STEVEN",
                "ALEJANDRO", "RILEY", "RICHARD", "TIMOTHY", "DEVIN", "JESSE", "VICTOR", "JAKE", "JOEL",
                "COLIN", "KALEB", "BRYCE", "LEVI", "OLIVER", "OSCAR", "VINCENT"
            },
            Names = new string[25];
        #endregion

        /// <summary>
        /// Each array length sets how many numbered content files Load reads; for example,
        /// image_dream1a reads "Dream1A/dream (0)" to "Dream1A/dream (25)". image_symbol_letter is
        /// indexed A to Z by Nightmare_Find_Letter, so it needs all 26 entries.
        /// </summary>
        Texture2D[] image_covers = new Texture2D[24],
                    image_dream1a = new Texture2D[26],
                    image_dream1b = new Texture2D[28],
                    image_dream2a = new Texture2D[29],
                    image_dream2b = new Texture2D[27],
                    image_dream3a = new Texture2D[27],
                    image_dream3b = new Texture2D[36],
                    image_symbol_shape = new Texture2D[28],
                    image_symbol_letter = new Texture2D[26];

        /// <summary>
        /// One flag per dream image: true sends it to Fast, false to Slow. Init_Phase indexes the
        /// texture array with the flag index, so each flag array must be exactly as long as its
        /// texture array (26, 28, 29, 27, 27 and 36). Each must also hold at least one true and one
        /// false, because the nightmare always draws both a Fast and a Slow image.
        /// </summary>
        bool[] Dream_1A = new bool[]
        {
            false, false, false, false, false, false, true, true, true, true, true, false, true,
            false, true, false, false, false, true, false, true, false, false, false, false, false
        },
            Dream_1B = new bool[]
        {
            false, false, false, true, false, false, false, true, false, true, false, true, false,
            true, false, true, false, true, true, true, false, true, false, false, false, true,
            false, false //2nd row
        },
            Dream_2A = new bool[]
        {
            false, false, true, false, false, false, false, false, false, false, true, true, true, false,
            true, false, true, false, true, false, true, false, true, false, false, false, false, false, false
        },
            Dream_2B = new bool[]
        {
            true, false, true, true, true, false, true, false, true, true, false, false, true, false, true,
            true, true, false, true, false, true, true, true, false, true, false, true //2nd row
        },
            Dream_3A = new bool[]
        {
            true, false, true, false, true, false, true, false, true, false, true, false, true,
            false, true, false, true, true, true, true, false, true, true, true, false, true,
            true //2nd row
        },
            Dream_3B = new bool[]
        {
            false, true, false, true, false, true, false, true, false, false, false, true,
            false, true, false, true, false, true, false, true, false, true, true, true, false,
            true, true, true, true, true, false, true, true, true, true, true //2nd and 3rd rows
        };
        #endregion
        #endregion

        /// <summary>
        /// Asks for a 1280 by 720 back buffer, which every hard-coded screen position in this class
        /// assumes. Also adds the gamer services component that the Guide and signed-in gamer calls
        /// rely on.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            #region Audio
            // Loads the XACT engine, wave bank and sound bank from fixed content paths; every cue
            // played later comes from MySoundBank.
            MyAudioEngine = new AudioEngine("Content\\audio.xgs");
            MyWaveBank = new WaveBank(MyAudioEngine, "Content\\Wave Bank.xwb");
            MySoundBank = new SoundBank(MyAudioEngine, "Content\\Sound Bank.xsb");

            VolumeMusic = MyAudioEngine.GetCategory("Music");

            // Cues are fetched here, before LoadContent and Load, so the pause logic in Update,
            // which reads Detective and Doctor every frame, never meets an empty slot.
            Heartbeat = MySoundBank.GetCue("heartbeat");
            for (int a = 0; a < Detective.Length; a++) Detective[a] = MySoundBank.GetCue("The Cell_Detective 0" + (a + 1).ToString());
            for (int a = 0; a < Doctor.Length; a++) Doctor[a] = MySoundBank.GetCue("The Cell_Doctor 0" + (a + 1).ToString());

            Ambience = MySoundBank.GetCue("ambience1");
            #endregion

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Only the small font is loaded here, so that Draw can show LOADING; everything else
            // waits for Load.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Font = Content.Load<SpriteFont>("Font");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        #region Update
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // A pending message box is serviced first. If it closes during this update, navigation
            // still runs below in the same update.
            if (Error.Show) Error_Show();
            if (!Error.Show && !Guide.IsVisible)
            {
                // Screens read input only when no fade is running. A state change therefore cannot
                // be triggered twice, and the old screen's logic stops as soon as FadeTo is
                // called.
                if (Fade == 0 && FadeTarget == 0)
                {
                    if (State == state.Load) Load();
                    else if (State == state.Splash) Splash_Nav();
                    else if (State == state.Title) Title_Nav();
                    else if (State == state.Help) Help_Nav();
                    else if (State == state.MIROVIA) MIROVIA_Nav();
                    else Play_Nav();
                }
            }

            #region Pause Game
            // While the system Guide is open, vibration stops in Play and any voice line still
            // playing is paused. The else branch resumes the paused lines once the Guide closes.
            if (Guide.IsVisible)
            {
                if (State == state.Play) GamePad.SetVibration((PlayerIndex)(Primary_Pad), 0, 0);
                for (int a = 0; a < Detective.Length; a++) if (Detective[a].IsPlaying) Detective[a].Pause();
                for (int a = 0; a < Doctor.Length; a++) if (Doctor[a].IsPlaying) Doctor[a].Pause();
            }
            else
            {
                for (int a = 0; a < Detective.Length; a++) if (Detective[a].IsPaused) Detective[a].Resume();
                for (int a = 0; a < Doctor.Length; a++) if (Doctor[a].IsPaused) Doctor[a].Resume();
            }
            #endregion

            // Turns the coin one degree per update and wraps it back to 0 on reaching 360.
            if (State == state.Splash || State == state.MIROVIA)
            {
                Coin++;
                if (Coin == 360) Coin = 0;
            }
            // Lets the XACT engine advance playback every frame.
            MyAudioEngine.Update();
            base.Update(gameTime);
        }
        #endregion
        #region Draw
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Draws the screen of the current state and then the fade overlay, all in one
            // SpriteBatch pass.
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            // Centres LOADING on the screen: the origin is half the text width and half a glyph
            // height, and the text is drawn at 0.75 scale.
            if (State == state.Load) spriteBatch.DrawString(Font, "LOADING", new Vector2(640, 360), Text_Color, 0, new Vector2(Font.MeasureString("LOADING").X / 2, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
            else if (State == state.Title) Title_Draw();
            else if (State == state.Help) Help_Draw();
            else if (State == state.Splash) Splash_Draw();
            else if (State == state.MIROVIA) MIROVIA_Draw();
            else Play_Draw();

            // FadeScreen runs here in Draw. State changes and their setup calls therefore happen
            // during drawing, after this frame's screen has already been drawn with the old state.
            FadeScreen();

            // Black rectangle with alpha Fade. Fade only rises after Load has loaded image_box, so
            // the texture exists whenever this line draws.
            if (Fade > 0) spriteBatch.Draw(image_box, new Rectangle(0, 0, 1280, 720), new Color((byte)0, (byte)0, (byte)0, (byte)Fade));
            spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion

        void Load()
        {
            // Counts 3, 2, 1, 0 across updates and loads on the update that reaches 0. Load_Wait
            // stays 0 afterwards. A repeat load is prevented only because the FadeTo below stops
            // Update from calling Load during the fade that leaves this state.
            if (Load_Wait > 0) Load_Wait--;
            if (Load_Wait == 0)
            {
                #region Load Assets
                Font_Large = Content.Load<SpriteFont>("Font_Large");
                video = Content.Load<Video>("video");
                image_help = Content.Load<Texture2D>("help");
                image_title = Content.Load<Texture2D>("title");
                image_box = Content.Load<Texture2D>("box");

                image_control_a = Content.Load<Texture2D>("control_a");
                image_control_b = Content.Load<Texture2D>("control_b");
                image_control_x = Content.Load<Texture2D>("control_x");
                image_control_y = Content.Load<Texture2D>("control_y");
                image_control_back = Content.Load<Texture2D>("back");

                image_mirovia_bar = Content.Load<Texture2D>("MIROVIA/mirovia_bar");
                image_mirovia_back = Content.Load<Texture2D>("MIROVIA/mirovia_back");
                image_mirovia_arrow = Content.Load<Texture2D>("MIROVIA/mirovia_arrow");
                image_mirovia_controls = Content.Load<Texture2D>("MIROVIA/mirovia_controls");
                image_mirovia_coin = Content.Load<Texture2D>("MIROVIA/mirovia_coin");
                image_mirovia_logo = Content.Load<Texture2D>("MIROVIA/mirovia_logo");

                image_eyelid = Content.Load<Texture2D>("eyelid");
                image_room = Content.Load<Texture2D>("room");
                image_select = Content.Load<Texture2D>("select");
                image_ceiling = Content.Load<Texture2D>("Ceiling");
                image_intro1 = Content.Load<Texture2D>("Intro1");
                image_intro2 = Content.Load<Texture2D>("Intro2");
                image_intro3 = Content.Load<Texture2D>("Intro3");
                image_intro4 = Content.Load<Texture2D>("Intro4");
                image_namepick = Content.Load<Texture2D>("namepick");
                image_helpbar = Content.Load<Texture2D>("helpbar");
                image_akd = Content.Load<Texture2D>("akd");
                image_end = Content.Load<Texture2D>("end");
                image_haunted_house = Content.Load<Texture2D>("haunted_house");

                // Numbered assets load as "MIROVIA/cover (0)" up to the array length minus one;
                // the dream folders and symbols below follow the same pattern.
                for (int a = 0; a < image_covers.Length; a++) image_covers[a] = Content.Load<Texture2D>("MIROVIA/cover (" + (a) + ")");

                for (int a = 0; a < image_dream1a.Length; a++) image_dream1a[a] = Content.Load<Texture2D>("Dream1A/dream (" + a.ToString() + ")");
                for (int a = 0; a < image_dream1b.Length; a++) image_dream1b[a] = Content.Load<Texture2D>("Dream1B/dream (" + a.ToString() + ")");

                for (int a = 0; a < image_dream2a.Length; a++) image_dream2a[a] = Content.Load<Texture2D>("Dream2A/dream (" + a.ToString() + ")");
                for (int a = 0; a < image_dream2b.Length; a++) image_dream2b[a] = Content.Load<Texture2D>("Dream2B/dream (" + a.ToString() + ")");

                for (int a = 0; a < image_dream3a.Length; a++) image_dream3a[a] = Content.Load<Texture2D>("Dream3A/dream (" + a.ToString() + ")");
                for (int a = 0; a < image_dream3b.Length; a++) image_dream3b[a] = Content.Load<Texture2D>("Dream3B/dream (" + a.ToString() + ")");

                for (int a = 0; a < image_symbol_shape.Length; a++) image_symbol_shape[a] = Content.Load<Texture2D>("Symbols/symbol_shape (" + a.ToString() + ")");
                for (int a = 0; a < image_symbol_letter.Length; a++) image_symbol_letter[a] = Content.Load<Texture2D>("Symbols/symbol_letter (" + a.ToString() + ")");

                // All assets are ready at this point; the fade to the splash screen starts here.
                Init_Game();
                FadeTo(state.Splash);
                #endregion
            }
        }

        #region Title
        void Init_Game()
        {

        }

        /// <summary>
        /// Runs when a fade lands on Title. It clears Haunted_House_Mode, so the mode chosen with B
        /// lasts only until the next return to the title, and marks the player awake.
        /// </summary>
        void Init_Title()
        {
            Haunted_House_Mode = false;
            Is_Awake = true;
            State = state.Title;
        }

        #region Initialize
        /// <summary>
        /// Runs when a fade lands on Play. It picks the 25 grid names and the killer, resets the
        /// blink, intro and verdict state, and replaces the six voice cues and the ambience with
        /// fresh ones. Normal play then starts the first detective line and the intro; Haunted
        /// House mode skips the intro and goes straight into a nightmare.
        /// </summary>
        void Init_Level()
        {
            No_Peeking = false;

            #region Initialize Names
            // Draws 25 names without repeats by copying the pool and removing each pick. No name
            // appears twice in the grid, provided Master_Names holds no duplicates and at least 25
            // entries.
            List<string> list = new List<string>();
            for (int a = 0; a < Master_Names.Length; a++) list.Add(Master_Names[a]);

            for (int a = 0; a < Names.Length; a++)
            {
                int n = MyMath.GetRandomInteger(0, list.Count - 1);
                Names[a] = list[n];
                list.RemoveAt(n);
            }
            #endregion

            Blink_Y = 0;
            Is_Blinking = false;
            Blink_Counter = Blink_Counter_Max;
            Intro_Move = -200;
            Scene = scene.Intro1a;
            Win = false;
            Lose = false;
            // Chosen from Names rather than the whole pool, so the killer is always on the grid.
            Killer_Name = Names[MyMath.GetRandomInteger(0, Names.Length - 1)];
            Selected_Name = Vector2.Zero;
            Dream_Phase = 0;
            Is_Awake = true;
            Waking_Up = false;
            Guess_Killer = false;

            #region Audio
            // Stops any voice line still playing and fetches new cues under the same names, so the
            // intro starts from cues that have not been played.
            for (int a = 0; a < Detective.Length; a++)
            {
                if (Detective[a].IsPlaying) Detective[a].Stop(AudioStopOptions.Immediate);
                Detective[a] = MySoundBank.GetCue("The Cell_Detective 0" + (a + 1).ToString());
            }
            for (int a = 0; a < Doctor.Length; a++)
            {
                if (Doctor[a].IsPlaying) Doctor[a].Stop(AudioStopOptions.Immediate);
                Doctor[a] = MySoundBank.GetCue("The Cell_Doctor 0" + (a + 1).ToString());
            }
            if (Ambience.IsPlaying) Ambience.Stop(AudioStopOptions.Immediate);
            Ambience = MySoundBank.GetCue("ambience1");
            #endregion

            // In Haunted House mode, Init_Phase starts a nightmare at once and Is_Awake is cleared
            // after it. Otherwise the intro begins with the first detective line.
            if (Haunted_House_Mode)
            {
                Init_Phase();
                Is_Awake = false;
            }
            else Detective[0].Play();
            State = state.Play;
        }

        /// <summary>
        /// Starts the next nightmare. It computes the symbol count, advances Dream_Phase, restarts
        /// the looping video and the timers, builds and shuffles the Fast and Slow lists for the
        /// phase, initialises the Nightmare object and starts the phase's ambience. Callers set
        /// Is_Awake to false themselves after calling it.
        /// </summary>
        void Init_Phase()
        {
            No_Peeking = false;

            // Uses Dream_Phase before it is advanced, with integer division: Dream_Phase / 5 is 0
            // for the first five nightmares and 1 for the sixth, so Lerp gives 2 and then 1. For
            // ETHAN that means 10 symbols (5 letters plus 5 shapes), then 5 letters only.
            Symbols_Max = Killer_Name.Length * (int)MathHelper.Lerp(2, 1, Dream_Phase / 5);
            Dream_Phase++;
            // Haunted House mode cycles through phases 1 to 6 endlessly; normal play never passes
            // 6, because guessing is forced there.
            if (Haunted_House_Mode && Dream_Phase == 7) Dream_Phase = 1;
            // Video_Fade restarts at 60, so the video fades in again at the start of each phase.
            Video_Fade = Video_Fade_Max;
            player.IsLooped = true;
            player.Play(video);
            Blink_Y = 0;
            Is_Blinking = false;
            Blink_Counter = Blink_Counter_Max;
            // Waking_Up with Wake_Counter at 1 is not drawn during the nightmare. It makes the
            // eyes open once Is_Awake is set again and Awake_Draw runs.
            Waking_Up = true;
            Wake_Counter = 1;
            Sleep_Timer = Sleep_Timer_Max;
            Nightmare_Timer = Nightmare_Timer_Max;
            Nightmare = new nightmare();
            Fast = new List<Texture2D>();
            Slow = new List<Texture2D>();

            #region Initialize Textures
            // Only phases 1 to 6 fill the lists; for each texture index, the flag value picks Fast
            // or Slow.
            if (Dream_Phase == 1) for (int a = 0; a < Dream_1A.Length; a++) if (Dream_1A[a]) Fast.Add(image_dream1a[a]); else Slow.Add(image_dream1a[a]);
            else if (Dream_Phase == 2) for (int a = 0; a < Dream_1B.Length; a++) if (Dream_1B[a]) Fast.Add(image_dream1b[a]); else Slow.Add(image_dream1b[a]);
            else if (Dream_Phase == 3) for (int a = 0; a < Dream_2A.Length; a++) if (Dream_2A[a]) Fast.Add(image_dream2a[a]); else Slow.Add(image_dream2a[a]);
            else if (Dream_Phase == 4) for (int a = 0; a < Dream_2B.Length; a++) if (Dream_2B[a]) Fast.Add(image_dream2b[a]); else Slow.Add(image_dream2b[a]);
            else if (Dream_Phase == 5) for (int a = 0; a < Dream_3A.Length; a++) if (Dream_3A[a]) Fast.Add(image_dream3a[a]); else Slow.Add(image_dream3a[a]);
            else if (Dream_Phase == 6) for (int a = 0; a < Dream_3B.Length; a++) if (Dream_3B[a]) Fast.Add(image_dream3b[a]); else Slow.Add(image_dream3b[a]);

            // Shuffles Slow by copying it and filling each slot from the remaining copies, so
            // every image appears exactly once; Fast is shuffled the same way below.
            List<Texture2D> list = new List<Texture2D>();
            for (int a = 0; a < Slow.Count; a++) list.Add(Slow[a]);
            for (int a = 0; a < Slow.Count; a++)
            {
                int n = MyMath.GetRandomInteger(0, list.Count - 1);
                Slow[a] = list[n];
                list.RemoveAt(n);
            }

            list = new List<Texture2D>();
            for (int a = 0; a < Fast.Count; a++) list.Add(Fast[a]);
            for (int a = 0; a < Fast.Count; a++)
            {
                int n = MyMath.GetRandomInteger(0, list.Count - 1);
                Fast[a] = list[n];
                list.RemoveAt(n);
            }

            // The image indexes must be reset before Nightmare_Init, which reads Fast[Fast_Image]
            // when it places the first symbol.
            Nightmare.Slow_Image = 0;
            Nightmare.Fast_Image = 0;
            Nightmare_Init();
            #endregion
            #region Initialize Audio
            // Phases 1 and 2 use ambience1, phases 3 and 4 use ambience2, and phases 5 and 6 use
            // ambience3. Each phase gets a new cue rather than the one stopped when the previous
            // phase ended.
            if (Dream_Phase == 1) Ambience = MySoundBank.GetCue("ambience1");
            if (Dream_Phase == 2) Ambience = MySoundBank.GetCue("ambience1");
            if (Dream_Phase == 3) Ambience = MySoundBank.GetCue("ambience2");
            if (Dream_Phase == 4) Ambience = MySoundBank.GetCue("ambience2");
            if (Dream_Phase == 5) Ambience = MySoundBank.GetCue("ambience3");
            if (Dream_Phase == 6) Ambience = MySoundBank.GetCue("ambience3");
            Ambience.Play();
            #endregion
        }
        #endregion
        #region Splash Screen
        /// <summary>
        /// Shows the splash for 120 updates, then fades to Title. The counter is never reset; the
        /// splash is reached only once, from Load.
        /// </summary>
        void Splash_Nav()
        {
            Splash_Counter++;
            if (Splash_Counter == 120) FadeTo(state.Title);
        }

        /// <summary>
        /// The coin spins behind the still logo; both are centred on screen through origins at half
        /// their size.
        /// </summary>
        void Splash_Draw()
        {
            spriteBatch.Draw(image_mirovia_coin, new Vector2(640, 360), null, Color.White, MathHelper.ToRadians(Coin), new Vector2(image_mirovia_coin.Width / 2, image_mirovia_coin.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.Draw(image_mirovia_logo, new Vector2(640, 360), null, Color.White, 0, new Vector2(image_mirovia_logo.Width / 2, image_mirovia_logo.Height / 2), 1, SpriteEffects.None, 0);
        }
        #endregion
        #region Main Screen
        /// <summary>
        /// Title logic in two modes. With Press_Start set, any of the four pads may press Start to
        /// become Primary_Pad, or press Back to quit. After that only Primary_Pad is read: A opens
        /// Help on the way to Play, X opens Help alone and Y opens MIROVIA. B unlocks or starts
        /// Haunted House mode, and Back returns to PRESS START.
        /// </summary>
        void Title_Nav()
        {
            #region Audio
            // Keeps the heartbeat going while the title is shown; the paths into Help and MIROVIA
            // pause it.
            if (!Heartbeat.IsPlaying) Heartbeat.Play();
            if (Heartbeat.IsPaused) Heartbeat.Resume();
            #endregion

            if (Press_Start)
            {
                // Back_Pressed is cleared only once Back is up on all four pads, because any of
                // them may exit below.
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Released
                    && GamePad.GetState(PlayerIndex.Two).Buttons.Back == ButtonState.Released
                    && GamePad.GetState(PlayerIndex.Three).Buttons.Back == ButtonState.Released
                    && GamePad.GetState(PlayerIndex.Four).Buttons.Back == ButtonState.Released) Back_Pressed = false;
                if (!Back_Pressed)
                {
                    // Pads are checked in index order. The first Start found claims control and
                    // ends the loop, while a Back found before it exits the game.
                    for (int a = 0; a < 4; a++)
                    {
                        Control = GamePad.GetState((PlayerIndex)a);
                        if (Control.Buttons.Start == ButtonState.Pressed)
                        {
                            Press_Start = false;
                            Primary_Pad = a;
                            MySoundBank.PlayCue("click");
                            break;
                        }
                        if (Control.Buttons.Back == ButtonState.Pressed) Exit();
                    }
                }

                // Advances the pulse by 0.1 radians per update and wraps it by 2π, so the value
                // stays small.
                Pulse += 0.1f;
                if (Pulse >= MathHelper.TwoPi) Pulse -= MathHelper.TwoPi;
            }
            else
            {
                Control = GamePad.GetState((PlayerIndex)Primary_Pad);

                // The release checks come before the press checks, so a button that was let go is
                // armed again in the same update.
                if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
                if (Control.Buttons.B == ButtonState.Released) B_Pressed = false;
                if (Control.Buttons.Back == ButtonState.Released) Back_Pressed = false;

                // A sets Help_From_Play, so Help shows CONTINUE and leads to Play. A_Pressed is
                // set so that Help_Nav does not treat the same held press as CONTINUE.
                if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                {
                    MySoundBank.PlayCue("click");
                    FadeTo(state.Help);
                    Help_From_Play = true;
                    A_Pressed = true;
                }
                else if (Control.Buttons.X == ButtonState.Pressed)
                {
                    // X opens the same Help screen, with no way into Play from it.
                    FadeTo(state.Help);
                    Help_From_Play = false;
                    MySoundBank.PlayCue("click");
                }
                else if (Control.Buttons.Y == ButtonState.Pressed)
                {
                    // Y pauses the heartbeat and opens the MIROVIA browser; Title_Nav restarts the
                    // heartbeat when the title is shown again.
                    Heartbeat.Pause();
                    MySoundBank.PlayCue("click");
                    FadeTo(state.MIROVIA);
                }
                else if (Control.Buttons.B == ButtonState.Pressed)
                {
                    if (!B_Pressed)
                    {
                        // In trial mode, B opens the marketplace if a gamer is signed in on
                        // Primary_Pad, signed in to LIVE and allowed to buy content; otherwise a
                        // message box explains the requirement. In the full game, B turns on
                        // Haunted House mode and shows its help page, whose A goes straight to
                        // Play.
                        if (Guide.IsTrialMode)
                        {
                            if (Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] != null && Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].IsSignedInToLive && Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].Privileges.AllowPurchaseContent)
                            {
                                Guide.ShowMarketplace((PlayerIndex)Primary_Pad);
                            }
                            else
                            {
                                Error_Call((PlayerIndex)Primary_Pad, "MESSAGE FOR PLAYER " + (Primary_Pad + 1),
                                "A signed in gamer profile is required to unlock the full game.  A LIVE profile is also required.  There are no profiles currently signed in, or the profile is not signed in to LIVE.",
                                new List<string> { "Ok" }, MessageBoxIcon.Alert);
                            }
                        }
                        else
                        {
                            Haunted_House_Mode = true;
                            FadeTo(state.Help);
                        }
                        MySoundBank.PlayCue("click");
                        B_Pressed = true;
                    }
                }
                else if (Control.Buttons.Back == ButtonState.Pressed && !Back_Pressed)
                {
                    // Back returns to the PRESS START prompt, where any pad can claim control
                    // again.
                    Press_Start = true;
                    MySoundBank.PlayCue("click");
                    Back_Pressed = true;
                }
            }
        }

        /// <summary>
        /// Draws the title art with the logo centred at (846, 275), then either the pulsing prompt
        /// or the menu. A bottom-left hint for Back reads EXIT or NEW PROFILE, matching what Back
        /// does in each mode.
        /// </summary>
        void Title_Draw()
        {
            spriteBatch.Draw(image_title, Vector2.Zero, Color.White);
            spriteBatch.Draw(image_akd, new Vector2(846 - image_akd.Width / 2, 275 - image_akd.Height / 2), Color.White);

            // The text scale swings between 0.70 and 0.80 with the sine of Pulse.
            if (Press_Start) spriteBatch.DrawString(Font, "PRESS START", new Vector2(847, 358), Text_Color, 0, new Vector2(Font.MeasureString("PRESS START").X / 2, Font.MeasureString("0").Y / 2), 0.75f + (float)Math.Sin(Pulse) / 20, SpriteEffects.None, 0);
            else Draw_Main_Menu();

            spriteBatch.Draw(image_control_back, new Vector2(128, 648 - image_control_back.Height / 2), null, Color.White, 0, new Vector2(0, image_control_back.Height / 2), 1, SpriteEffects.None, 0);
            if (Press_Start) spriteBatch.DrawString(Font, "EXIT", new Vector2(128 + image_control_back.Width + 5, 648 - image_control_back.Height / 2 + 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
            else spriteBatch.DrawString(Font, "NEW PROFILE", new Vector2(128 + image_control_back.Width + 5, 648 - image_control_back.Height / 2 + 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
        }
        #endregion
        #region BraroZo
        /// <summary>
        /// Sets up the MIROVIA browser when a fade lands on it. It starts at the middle cover (24 /
        /// 2 = 12) and lays out the thumbnail strip at 1152 / 24 = 48 pixels per cover with scale
        /// 48 / 1280 = 0.0375, so a cover 1280 pixels wide fills its slot exactly.
        /// </summary>
        void MIROVIA_Init()
        {
            MIROVIA.Image = image_covers.Length / 2;
            MIROVIA.Width = 1152 / image_covers.Length;
            MIROVIA.Scale = MIROVIA.Width / 1280f;
        }

        /// <summary>
        /// Cover browser input, run each update. A step started by the D-pad or left stick slides
        /// the carousel by one cover over several updates. A zooms the current cover, B or Back
        /// un-zooms, and Back while not zoomed fades back to Title. The direction checks and button
        /// checks form one else-if chain, so Back, A and B are ignored while any direction is held.
        /// </summary>
        void MIROVIA_Nav()
        {
            Control = GamePad.GetState((PlayerIndex)Primary_Pad);

            #region Scroll Games
            if (Control.Buttons.Back == ButtonState.Released) Back_Pressed = false;
            if (Control.Buttons.A == ButtonState.Released) MIROVIA.A_Pressed = false;
            if (Control.Buttons.B == ButtonState.Released) MIROVIA.B_Pressed = false;

            // Each update of a step removes |Move_Speed| from Move_Duration and adds Move_Speed to
            // Move_Amount. When a step ends exactly at 0, Move_Amount has moved by Duration_Max in
            // total, which is the spacing between covers in MIROVIA_Draw.
            if (MIROVIA.Move_Duration > 0)
            {
                MIROVIA.Move_Duration -= Math.Abs(MIROVIA.Move_Speed);
                MIROVIA.Move_Amount += MIROVIA.Move_Speed;

                // The selected cover changes only when Move_Duration lands exactly on 0, so
                // Duration_Max must be a whole multiple of both Speed_Dpad and Speed_LS. A
                // negative Move_Speed moves to the next cover and a positive one to the previous
                // cover, each wrapping between 0 and 23.
                if (MIROVIA.Move_Duration == 0)
                {
                    if (MIROVIA.Move_Speed < 0)
                    {
                        MIROVIA.Image++;
                        if (MIROVIA.Image > image_covers.Length - 1) MIROVIA.Image = 0;
                    }
                    else
                    {
                        MIROVIA.Image--;
                        if (MIROVIA.Image < 0) MIROVIA.Image = image_covers.Length - 1;
                    }
                    MIROVIA.Move_Amount = 0;
                }
            }
            else MIROVIA.Move_Amount = 0;

            // A new step starts only when the carousel is still and the zoom has fully closed,
            // with Zoom_Timer back at 0.
            if (Control.DPad.Left == ButtonState.Pressed)
            {
                if (MIROVIA.Zoom_Timer == 0 && MIROVIA.Move_Duration == 0)
                {
                    MIROVIA.Move_Duration = MIROVIA.Duration_Max;
                    MIROVIA.Move_Speed = MIROVIA.Speed_Dpad;
                    MIROVIA.Move_Amount = 0;
                    MySoundBank.PlayCue("nav");
                }
            }
            else if (Control.DPad.Right == ButtonState.Pressed)
            {
                if (MIROVIA.Zoom_Timer == 0 && MIROVIA.Move_Duration == 0)
                {
                    MIROVIA.Move_Duration = MIROVIA.Duration_Max;
                    MIROVIA.Move_Speed = -MIROVIA.Speed_Dpad;
                    MIROVIA.Move_Amount = 0;
                    MySoundBank.PlayCue("nav");
                }
            }
            else if (Control.ThumbSticks.Left.X != 0)
            {
                // Any nonzero stick X starts a step at the stick speed; stick left gets the same
                // speed sign as D-pad left.
                if (MIROVIA.Zoom_Timer == 0 && MIROVIA.Move_Duration == 0)
                {
                    if (Control.ThumbSticks.Left.X < 0)
                    {
                        MIROVIA.Move_Duration = MIROVIA.Duration_Max;
                        MIROVIA.Move_Speed = MIROVIA.Speed_LS;
                        MIROVIA.Move_Amount = 0;
                        MySoundBank.PlayCue("nav");
                    }
                    if (Control.ThumbSticks.Left.X > 0)
                    {
                        MIROVIA.Move_Duration = MIROVIA.Duration_Max;
                        MIROVIA.Move_Speed = -MIROVIA.Speed_LS;
                        MIROVIA.Move_Amount = 0;
                        MySoundBank.PlayCue("nav");
                    }
                }
            }
            #endregion
            #region Back Or View Game
            else if (Control.Buttons.Back == ButtonState.Pressed)
            {
                if (!Back_Pressed)
                {
                    // Back first closes a zoom. It leaves the browser only once Zoom_Timer has
                    // shrunk back to 0, so a press during a half-closed zoom only plays the click.
                    if (MIROVIA.Move_Duration == 0 && MIROVIA.Is_Zoomed) MIROVIA.Is_Zoomed = false;
                    else if (MIROVIA.Zoom_Timer == 0) FadeTo(state.Title);
                    MySoundBank.PlayCue("click");
                    Back_Pressed = true;
                }
            }
            else if (Control.Buttons.A == ButtonState.Pressed)
            {
                // A toggles the zoom while the carousel is still. Zoom_Timer is reset, so the
                // zoom-in animation always starts from its beginning.
                if (MIROVIA.Move_Duration == 0 && !MIROVIA.A_Pressed)
                {
                    if (!MIROVIA.Is_Zoomed)
                    {
                        MIROVIA.Is_Zoomed = true;
                        MIROVIA.Zoom_Timer = 0;
                    }
                    else MIROVIA.Is_Zoomed = false;
                    MySoundBank.PlayCue("click");
                    MIROVIA.A_Pressed = true;
                }
            }
            else if (Control.Buttons.B == ButtonState.Pressed)
            {
                if (MIROVIA.Move_Duration == 0 && !MIROVIA.B_Pressed && MIROVIA.Is_Zoomed)
                {
                    MIROVIA.Is_Zoomed = false;
                    MySoundBank.PlayCue("click");
                    MIROVIA.B_Pressed = true;
                }
            }
            #endregion

            // Zoom_Timer rises by one per update up to Zoom_Timer_Max while zoomed and falls back
            // to 0 otherwise; MIROVIA_Draw turns it into the zoom animation.
            if (MIROVIA.Is_Zoomed)
            {
                if (MIROVIA.Zoom_Timer < MIROVIA.Zoom_Timer_Max) MIROVIA.Zoom_Timer++;
            }
            else if (MIROVIA.Zoom_Timer > 0) MIROVIA.Zoom_Timer--;
        }

        /// <summary>
        /// Draws the browser in layers: background, spinning coin and logo, and the title bar with
        /// the selected game's caption. Then come the large carousel, the thumbnail strip with an
        /// arrow under the selected cover, the control hints, and finally the zoomed cover on top.
        /// </summary>
        void MIROVIA_Draw()
        {
            int MIROVIA_Cover_Height = 300,
                MIROVIA_Banner_Height = 154;

            spriteBatch.Draw(image_mirovia_back, Vector2.Zero, Color.White);
            spriteBatch.Draw(image_mirovia_coin, new Vector2(640, 467), null, Color.White, MathHelper.ToRadians(Coin), new Vector2(image_mirovia_coin.Width / 2, image_mirovia_coin.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.Draw(image_mirovia_logo, new Vector2(640, 467), null, Color.White, 0, new Vector2(image_mirovia_logo.Width / 2, image_mirovia_logo.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.Draw(image_mirovia_bar, new Vector2(640 - image_mirovia_bar.Width / 2, 72), Color.White);
            spriteBatch.DrawString(Font, Titles[MIROVIA.Image], new Vector2(640, 72 + image_mirovia_bar.Height / 2), Color.White, 0, new Vector2(Font.MeasureString(Titles[MIROVIA.Image]).X / 2, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);

            #region Main Banner
            // Each cover sits at x = 640 + (a − Image) × Duration_Max + Move_Amount, so the
            // selected one is centred. Its resting scale is 0.25 minus 0.0001 per pixel from
            // centre, for example 0.22 at 300 pixels away.
            for (int a = 0; a < image_covers.Length; a++)
            {
                if (MIROVIA.Move_Duration > 0)
                {
                    if (a == MIROVIA.Image)
                    {
                        // While stepping, the leaving cover shrinks from 0.3 to its resting scale
                        // as Move_Duration runs down to 0.
                        spriteBatch.Draw(image_covers[a], new Vector2(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount), MIROVIA_Cover_Height), null, Color.White, 0, new Vector2(image_covers[a].Width / 2, image_covers[a].Height / 2), MathHelper.Lerp(0.25f - 0.0001f * Math.Abs(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount) - 640), 0.3f, (float)MIROVIA.Move_Duration / (float)MIROVIA.Duration_Max), SpriteEffects.None, 0);
                    }
                    else if (MIROVIA.Move_Amount < 0 && a == MIROVIA.Image + 1)
                    {
                        // The cover coming in from the right (negative Move_Amount) grows from its
                        // resting scale to 0.3; the next branch does the same for the cover coming
                        // from the left.
                        spriteBatch.Draw(image_covers[a], new Vector2(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount), MIROVIA_Cover_Height), null, Color.White, 0, new Vector2(image_covers[a].Width / 2, image_covers[a].Height / 2), MathHelper.Lerp(0.3f, 0.25f - 0.0001f * Math.Abs(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount) - 640), (float)MIROVIA.Move_Duration / (float)MIROVIA.Duration_Max), SpriteEffects.None, 0);
                    }
                    else if (MIROVIA.Move_Amount > 0 && a == MIROVIA.Image - 1)
                    {
                        spriteBatch.Draw(image_covers[a], new Vector2(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount), MIROVIA_Cover_Height), null, Color.White, 0, new Vector2(image_covers[a].Width / 2, image_covers[a].Height / 2), MathHelper.Lerp(0.3f, 0.25f - 0.0001f * Math.Abs(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount) - 640), (float)MIROVIA.Move_Duration / (float)MIROVIA.Duration_Max), SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(image_covers[a], new Vector2(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount), MIROVIA_Cover_Height), null, Color.White, 0, new Vector2(image_covers[a].Width / 2, image_covers[a].Height / 2), 0.25f - 0.0001f * Math.Abs(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount) - 640), SpriteEffects.None, 0);
                    }
                }
                else spriteBatch.Draw(image_covers[a], new Vector2(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount), MIROVIA_Cover_Height), null, Color.White, 0, new Vector2(image_covers[a].Width / 2, image_covers[a].Height / 2), 0.25f - 0.0001f * Math.Abs(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount) - 640), SpriteEffects.None, 0);
            }
            // The centre cover is drawn again on top of the strip: the still selection at 0.3 or,
            // during a step, the incoming neighbour at its growing scale. That neighbour's index
            // is wrapped into 0 to 23 so the array read stays in range.
            if (MIROVIA.Move_Duration == 0)
            {
                spriteBatch.Draw(image_covers[MIROVIA.Image], new Vector2(640, MIROVIA_Cover_Height), null, Color.White, 0, new Vector2(image_covers[MIROVIA.Image].Width / 2, image_covers[MIROVIA.Image].Height / 2), 0.3f, SpriteEffects.None, 0);
            }
            else
            {
                int a;
                if (MIROVIA.Move_Speed < 0) a = MIROVIA.Image + 1; else a = MIROVIA.Image - 1;
                if (a < 0) a = image_covers.Length - 1;
                if (a > image_covers.Length - 1) a = 0;
                spriteBatch.Draw(image_covers[a], new Vector2(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount), MIROVIA_Cover_Height), null, Color.White, 0, new Vector2(image_covers[a].Width / 2, image_covers[a].Height / 2), MathHelper.Lerp(0.3f, 0.25f - 0.0001f * Math.Abs(640 + ((a * MIROVIA.Duration_Max) - (MIROVIA.Image * MIROVIA.Duration_Max) + MIROVIA.Move_Amount) - 640), (float)MIROVIA.Move_Duration / (float)MIROVIA.Duration_Max), SpriteEffects.None, 0);
            }
            #endregion
            #region Secondary Banner
            // Thumbnails start at x 64, sit 48 pixels apart and are vertically centred on y 154.
            for (int a = 0; a < image_covers.Length; a++)
            {
                spriteBatch.Draw(image_covers[a], new Vector2(64 + a * MIROVIA.Width, MIROVIA_Banner_Height), null, Color.White, 0, new Vector2(0, image_covers[a].Height / 2), MIROVIA.Scale, SpriteEffects.None, 0);
            }
            // Arrow centred under the selected thumbnail, half a scaled cover width past its left
            // edge, hanging from the strip's lower edge and tinted light green.
            spriteBatch.Draw(image_mirovia_arrow, new Vector2(64 + image_covers[0].Width / 2 * MIROVIA.Scale + MIROVIA.Image * MIROVIA.Width, MIROVIA_Banner_Height + image_covers[0].Height / 2 * MIROVIA.Scale), null, Color.LightGreen, 0, new Vector2(image_mirovia_arrow.Width / 2, 0), 1, SpriteEffects.None, 0);
            #endregion

            spriteBatch.Draw(image_mirovia_controls, new Vector2(640, 648 - image_mirovia_controls.Height), null, Color.White, 0, new Vector2(image_mirovia_controls.Width / 2, 0), 1, SpriteEffects.None, 0);
            spriteBatch.Draw(image_control_back, new Vector2(128, 648 - image_control_back.Height / 2), null, Color.White, 0, new Vector2(0, image_control_back.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(Font, "BACK", new Vector2(128 + image_control_back.Width + 5, 648 - image_control_back.Height / 2 + 2), Color.White, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);

            // While Zoom_Timer is above 0, the selected cover moves from its carousel spot (640,
            // 300) to the screen centre and grows from 0.3 to full size, following Zoom_Timer /
            // Zoom_Timer_Max.
            if (MIROVIA.Zoom_Timer > 0)
            {
                spriteBatch.Draw(image_covers[MIROVIA.Image], Vector2.Lerp(new Vector2(640, MIROVIA_Cover_Height), new Vector2(640, 360), MIROVIA.Zoom_Timer / MIROVIA.Zoom_Timer_Max), null, Color.White, 0, new Vector2(image_covers[MIROVIA.Image].Width / 2, image_covers[MIROVIA.Image].Height / 2), MathHelper.Lerp(0.3f, 1f, MIROVIA.Zoom_Timer / MIROVIA.Zoom_Timer_Max), SpriteEffects.None, 0);
            }
        }
        #endregion
        #region Help
        /// <summary>
        /// Help input. In Haunted House mode, or when Help was opened with A from the title, A
        /// pauses the heartbeat and fades into Play. Back fades to Title from either version.
        /// </summary>
        void Help_Nav()
        {
            Control = GamePad.GetState((PlayerIndex)Primary_Pad);

            if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
            // The Haunted House branch does not check A_Pressed. The Help_From_Play branch waits
            // for A to be released after the title's own A press.
            if (Control.Buttons.A == ButtonState.Pressed)
            {
                if (Haunted_House_Mode)
                {
                    Heartbeat.Pause();
                    FadeTo(state.Play);
                    MySoundBank.PlayCue("click");
                    A_Pressed = true;
                }
                else if (Help_From_Play && !A_Pressed)
                {
                    Heartbeat.Pause();
                    FadeTo(state.Play);
                    MySoundBank.PlayCue("click");
                    A_Pressed = true;
                }
            }
            else if (Control.Buttons.Back == ButtonState.Pressed)
            {
                // Back_Pressed is set so that Title_Nav, which clears it only on release, does not
                // take the same press as its own Back.
                FadeTo(state.Title);
                MySoundBank.PlayCue("click");
                Back_Pressed = true;
            }
        }

        /// <summary>
        /// Shows either the normal help image or the Haunted House page. The CONTINUE hint appears
        /// exactly when Help_Nav lets A lead into Play.
        /// </summary>
        void Help_Draw()
        {
            if (!Haunted_House_Mode) spriteBatch.Draw(image_help, Vector2.Zero, Color.White);
            else spriteBatch.Draw(image_haunted_house, Vector2.Zero, Color.White);

            if (Help_From_Play || Haunted_House_Mode)
            {
                spriteBatch.Draw(image_control_a, new Vector2(1152 - image_control_a.Width, 648 - image_control_a.Height / 2), null, Color.White, 0, new Vector2(0, image_control_a.Height / 2), 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(Font, "CONTINUE", new Vector2(1152 - image_control_a.Width - Font.MeasureString("CONTINUE").X * 0.75f - 5, 648 - image_control_a.Height / 2 + 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
            }

            spriteBatch.Draw(image_control_back, new Vector2(128, 648 - image_control_back.Height / 2), null, Color.White, 0, new Vector2(0, image_control_back.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(Font, "BACK", new Vector2(128 + image_control_back.Width + 5, 648 - image_control_back.Height / 2 + 2), Color.White, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 0.75f, SpriteEffects.None, 0);
        }
        #endregion
        #region Play
        /// <summary>
        /// Play input for Primary_Pad. While the pad is connected, it runs the awake or nightmare
        /// logic and lets Back open a quit confirmation. A disconnected pad raises an alert
        /// instead; since Update skips navigation while the box is up, the alert is raised again
        /// only after it closes and the pad is still missing.
        /// </summary>
        void Play_Nav()
        {
            Control = GamePad.GetState((PlayerIndex)Primary_Pad);

            if (Control.IsConnected)
            {
                if (Is_Awake) Awake_Nav();
                else Nightmare_Nav();

                if (Control.Buttons.Back == ButtonState.Released) Back_Pressed = false;

                if (Control.Buttons.Back == ButtonState.Pressed && !Back_Pressed)
                {
                    // Error_Show recognises this box by its text "QUIT GAME?" and treats button
                    // index 1, "Return To Title Screen", as quitting, so the text and the button
                    // order must stay in step with it.
                    Error_Call((PlayerIndex)Primary_Pad, "WARNING", "QUIT GAME?", new List<string> { "Keep Playing", "Return To Title Screen" }, MessageBoxIcon.Warning);
                    MySoundBank.PlayCue("click");
                    Back_Pressed = true;
                }
            }
            else
            {
                Error_Call((PlayerIndex)Primary_Pad, "CONTROLLER " + (Primary_Pad + 1).ToString() + " DISCONNECTED", "Your Xbox 360 Controller has become disconnected!", new List<string> { "Ok" }, MessageBoxIcon.Alert);
            }
        }

        /// <summary>
        /// Draws the awake or the nightmare view; while the Guide is open, a full black rectangle
        /// hides the game.
        /// </summary>
        void Play_Draw()
        {
            if (Is_Awake) Awake_Draw(); else Nightmare_Draw();

            if (Guide.IsVisible) spriteBatch.Draw(image_box, new Rectangle(0, 0, 1280, 720), Color.Black);
        }

        /// <summary>
        /// Awake part of play. The intro advances one scene each time the current voice line ends.
        /// On the ceiling the player blinks and holds the right trigger to fall asleep, or picks a
        /// name from the grid once Guess_Killer is set after a nightmare. A skips the intro.
        /// </summary>
        void Awake_Nav()
        {
            Control = GamePad.GetState((PlayerIndex)Primary_Pad);

            #region Intro
            // Intro chain: Detective 1, Doctor 1 and Detective 2 over the first image, Doctor 2
            // and Detective 3 over the second, Doctor 3 over the third, then the ceiling. Each
            // scene pans Intro_Move by half a pixel per update and advances when its cue is no
            // longer playing.
            if (Scene == scene.Intro1a)
            {
                Intro_Move += 0.5f;
                if (!Detective[0].IsPlaying)
                {
                    Doctor[0].Play();
                    Scene = scene.Intro1b;
                }
            }
            else if (Scene == scene.Intro1b)
            {
                Intro_Move += 0.5f;
                if (!Doctor[0].IsPlaying)
                {
                    Detective[1].Play();
                    Scene = scene.Intro1c;
                }
            }
            else if (Scene == scene.Intro1c)
            {
                Intro_Move += 0.5f;
                if (!Detective[1].IsPlaying)
                {
                    Doctor[1].Play();
                    Scene = scene.Intro2a;
                    // Switching images resets the pan and starts a blink, so the cut happens
                    // behind closing eyelids.
                    Intro_Move = 200;
                    Is_Blinking = true;
                    Blink_Y = 0;
                    Blink_Close = true;
                }
            }
            else if (Scene == scene.Intro2a)
            {
                Intro_Move -= 0.5f;
                if (!Doctor[1].IsPlaying)
                {
                    Detective[2].Play();
                    Scene = scene.Intro2b;
                }
            }
            else if (Scene == scene.Intro2b)
            {
                Intro_Move -= 0.5f;
                if (!Detective[2].IsPlaying)
                {
                    Doctor[2].Play();
                    Scene = scene.Intro3;
                    Intro_Move = -150;
                    Is_Blinking = true;
                    Blink_Y = 0;
                    Blink_Close = true;
                }
            }
            else if (Scene == scene.Intro3)
            {
                Intro_Move += 0.5f;
                if (!Doctor[2].IsPlaying)
                {
                    Scene = scene.Ceiling;
                    Is_Blinking = true;
                    Blink_Y = 0;
                    Blink_Close = true;
                }
            }
            #endregion

            // This block also runs during intro blinks, so the blink animation advances there.
            // Outside blinks and the ceiling, only the skip-intro branch runs.
            if (Scene == scene.Ceiling || Is_Blinking)
            {
                if (!Guess_Killer)
                {
                    #region Select Number
                    if (!Is_Blinking)
                    {
                        // The automatic blink countdown runs only on the ceiling; when it reaches
                        // 0, a blink starts.
                        if (Scene == scene.Ceiling && Blink_Counter > 0) Blink_Counter--;
                        if (Blink_Counter == 0)
                        {
                            Is_Blinking = true;
                            Blink_Y = 0;
                            Blink_Close = true;
                        }
                    }
                    else
                    {
                        // A blink closes in 5 updates (Blink_Y rises by 0.2 up to 1) and opens in
                        // 5 more, then the countdown restarts at 300.
                        if (Blink_Close)
                        {
                            Blink_Y += 0.2f;
                            if (Blink_Y >= 1)
                            {
                                Blink_Y = 1;
                                Blink_Close = false;
                            }
                        }
                        else
                        {
                            Blink_Y -= 0.2f;
                            if (Blink_Y <= 0)
                            {
                                Blink_Y = 0;
                                Is_Blinking = false;
                                Blink_Counter = Blink_Counter_Max;
                            }
                        }
                    }
                    // Touching the right trigger cancels a blink and restarts the countdown, so
                    // the trigger alone sets the eyelids.
                    if (Control.Triggers.Right > 0)
                    {
                        Is_Blinking = false;
                        Blink_Counter = Blink_Counter_Max;
                    }
                    #endregion

                    #region Proceed To Next Phase
                    // Sleep needs the trigger at its full value of 1; any lower reading resets the
                    // 120-update timer. After 120 consecutive full updates the nightmare begins.
                    if (Control.Triggers.Right < 1) Sleep_Timer = Sleep_Timer_Max;
                    else if (Sleep_Timer > 0)
                    {
                        No_Peeking = true;
                        Sleep_Timer--;
                    }
                    else
                    {
                        // Is_Awake is cleared after Init_Phase, which does not change it itself.
                        Init_Phase();
                        Is_Awake = false;
                    }
                    #endregion
                }
                else
                {
                    // Name grid: moves the selection and takes a guess with A. While fewer than
                    // six nightmares have been started, B returns to the ceiling for another
                    // dream.
                    if (!Win && !Lose) //Normal Guessing
                    {
                        #region Move Around = Selected_Name
                        // Movement unlocks only when the stick is centred and no D-pad direction
                        // is held, so each push moves one cell. Each axis wraps; for example,
                        // moving right from column 4 returns to column 0.
                        if (Control.ThumbSticks.Left == Vector2.Zero
                            && Control.DPad.Down == ButtonState.Released
                            && Control.DPad.Left == ButtonState.Released
                            && Control.DPad.Right == ButtonState.Released
                            && Control.DPad.Up == ButtonState.Released) Move_Pressed = false;
                        if (!Move_Pressed)
                        {
                            if (Control.DPad.Down == ButtonState.Pressed || Control.ThumbSticks.Left.Y < 0)
                            {
                                Selected_Name.Y++;
                                if (Selected_Name.Y > 4) Selected_Name.Y = 0;
                                Move_Pressed = true;
                                MySoundBank.PlayCue("nav");
                            }
                            if (Control.DPad.Left == ButtonState.Pressed || Control.ThumbSticks.Left.X < 0)
                            {
                                Selected_Name.X--;
                                if (Selected_Name.X < 0) Selected_Name.X = 4;
                                Move_Pressed = true;
                                MySoundBank.PlayCue("nav");
                            }
                            if (Control.DPad.Right == ButtonState.Pressed || Control.ThumbSticks.Left.X > 0)
                            {
                                Selected_Name.X++;
                                if (Selected_Name.X > 4) Selected_Name.X = 0;
                                Move_Pressed = true;
                                MySoundBank.PlayCue("nav");
                            }
                            if (Control.DPad.Up == ButtonState.Pressed || Control.ThumbSticks.Left.Y > 0)
                            {
                                Selected_Name.Y--;
                                if (Selected_Name.Y < 0) Selected_Name.Y = 4;
                                Move_Pressed = true;
                                MySoundBank.PlayCue("nav");
                            }
                            #endregion

                            if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
                            #region Select A Name
                            if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                            {
                                // Trial mode does not judge the guess: it opens the marketplace if
                                // the gamer may buy, or explains why not.
                                if (Guide.IsTrialMode)
                                {
                                    if (Gamer.SignedInGamers[(PlayerIndex)Primary_Pad] != null && Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].IsSignedInToLive && Gamer.SignedInGamers[(PlayerIndex)Primary_Pad].Privileges.AllowPurchaseContent)
                                    {
                                        MySoundBank.PlayCue("click");
                                        Guide.ShowMarketplace((PlayerIndex)Primary_Pad);
                                    }
                                    else
                                    {
                                        Error_Call((PlayerIndex)Primary_Pad, "MESSAGE FOR PLAYER " + (Primary_Pad + 1),
                                        "A signed in gamer profile is required to unlock the full game.  A LIVE profile is also required.  There are no profiles currently signed in, or the profile is not signed in to LIVE.",
                                        new List<string> { "Ok" }, MessageBoxIcon.Alert);
                                    }
                                }
                                else
                                {
                                    // Compares the name in the selected cell, at index Y * 5 + X
                                    // (row 3, column 2 gives 17), with Killer_Name and plays a
                                    // detective verdict line.
                                    if (Names[(int)Selected_Name.Y * 5 + (int)Selected_Name.X] == Killer_Name)
                                    {
                                        Win = true;
                                        MySoundBank.PlayCue("The Cell_Detective 08");
                                    }
                                    else
                                    {
                                        Lose = true;
                                        MySoundBank.PlayCue("The Cell_Detective 07");
                                    }
                                }
                                MySoundBank.PlayCue("click");
                                A_Pressed = true;
                            }
                            #endregion
                            // Offered only while Dream_Phase is below 6; after the sixth nightmare
                            // the player has to guess.
                            if (Dream_Phase < 6)
                            {
                                if (Control.Buttons.B == ButtonState.Released) B_Pressed = false;
                                #region Give Up
                                if (Control.Buttons.B == ButtonState.Pressed && !B_Pressed)
                                {
                                    // Clearing Guess_Killer returns to the ceiling view, where
                                    // holding the trigger starts the next phase.
                                    Guess_Killer = false;
                                    MySoundBank.PlayCue("The Cell_Detective 04");
                                    MySoundBank.PlayCue("click");
                                    B_Pressed = true;
                                }
                                #endregion
                            }
                        }
                    }
                    else
                    {
                        // After a verdict, A fades to Title; the next entry into Play runs
                        // Init_Level and picks a new killer.
                        if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
                        if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                        {
                            FadeTo(state.Title);
                            MySoundBank.PlayCue("click");
                            A_Pressed = true;
                        }
                    }
                }
            }
            else //Skip Intro
            {
                // Skipping stops the voice line in progress, replaces all six cues with unplayed
                // ones and jumps to the ceiling. It is reachable only in intro scenes outside a
                // blink.
                if (Control.Buttons.A == ButtonState.Released) A_Pressed = false;
                if (Control.Buttons.A == ButtonState.Pressed && !A_Pressed)
                {
                    for (int a = 0; a < Detective.Length; a++)
                    {
                        if (Detective[a].IsPlaying) Detective[a].Stop(AudioStopOptions.Immediate);
                        Detective[a] = MySoundBank.GetCue("The Cell_Detective 0" + (a + 1).ToString());
                    }
                    for (int a = 0; a < Doctor.Length; a++)
                    {
                        if (Doctor[a].IsPlaying) Doctor[a].Stop(AudioStopOptions.Immediate);
                        Doctor[a] = MySoundBank.GetCue("The Cell_Doctor 0" + (a + 1).ToString());
                    }
                    Scene = scene.Ceiling;
                    MySoundBank.PlayCue("click");
                    A_Pressed = true;
                }
            }
        }

        /// <summary>
        /// Draws the intro images at their pan offset, the ceiling with its sleep hint, the name
        /// grid or the verdict screen, and finally the eyelids. The eyelid part also advances
        /// Wake_Counter, so the eye-opening after a nightmare is timed by Draw calls.
        /// </summary>
        void Awake_Draw()
        {
            #region Draw Intro
            if (Scene == scene.Intro1a || Scene == scene.Intro1b || Scene == scene.Intro1c) spriteBatch.Draw(image_intro1, new Vector2(Intro_Move, 0), Color.White);
            if (Scene == scene.Intro2a || Scene == scene.Intro2b) spriteBatch.Draw(image_intro2, new Vector2(Intro_Move, 0), Color.White);
            if (Scene == scene.Intro3) spriteBatch.Draw(image_intro3, new Vector2(0, Intro_Move), Color.White);

            if (Scene == scene.Ceiling)
            {
                if (!Guess_Killer)
                {
                    spriteBatch.Draw(image_ceiling, Vector2.Zero, Color.White);

                    spriteBatch.Draw(image_helpbar, new Vector2(640 - image_helpbar.Width / 2, 360 - image_helpbar.Height / 2), Color.White);
                    if (!No_Peeking)
                    {
                        // Shows Dream_Phase + 1, the dream about to start; for example, "Dream 1
                        // of 6" before the first nightmare.
                        spriteBatch.DrawString(Font, "Dream " + (Dream_Phase + 1).ToString() + " of 6 (dreams become more frightening over time)", new Vector2(640, 340), Color.White, 0, new Vector2(Font.MeasureString("Dream " + (Dream_Phase + 1).ToString() + " of 6 (dreams become more frightening over time)").X / 2, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                        spriteBatch.DrawString(Font, "hold the RIGHT TRIGGER down for a few seconds to fall asleep", new Vector2(640, 380), Color.White, 0, new Vector2(Font.MeasureString("hold the RIGHT TRIGGER down for a few seconds to fall asleep").X / 2, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                    }
                    else spriteBatch.DrawString(Font, "NO PEEKING!", new Vector2(640, 360), Color.White, 0, new Vector2(Font.MeasureString("NO PEEKING!").X / 2, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                }
                else
                {
                    // Behind the name grid: the title art, dimmed by a black rectangle at half
                    // alpha (128).
                    spriteBatch.Draw(image_title, Vector2.Zero, Color.White);
                    spriteBatch.Draw(image_box, new Rectangle(0, 0, 1280, 720), new Color((byte)0, (byte)0, (byte)0, (byte)128));
                }
            }

            if (Guess_Killer)
            {
                if (!Win && !Lose)
                {
                    // Grid of 5 columns, 213 pixels apart starting at x 213, and 5 rows, 50 pixels
                    // apart starting at y 125. Column a, row b shows Names[b * 5 + a], the same
                    // index Awake_Nav checks.
                    for (int a = 0; a < 5; a++)
                    {
                        for (int b = 0; b < 5; b++)
                        {
                            spriteBatch.DrawString(Font, Names[(b * 5) + a], new Vector2(213 + a * 213, b * 50 + 125), Color.White, 0, new Vector2(Font.MeasureString(Names[(b * 5) + a]).X / 2, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                            if (Selected_Name == new Vector2(a, b)) spriteBatch.Draw(image_select, new Vector2(213 + a * 213, b * 50 + 125), null, Color.White, 0, new Vector2(image_select.Width / 2, image_select.Height / 2), 1, SpriteEffects.None, 0);
                        }
                    }
                    // The caption repeats the selected name using the same Y * 5 + X index.
                    spriteBatch.DrawString(Font_Large, "I think the killer is " + Names[(int)Selected_Name.Y * 5 + (int)Selected_Name.X], new Vector2(128, 575), Color.White, 0, new Vector2(0, Font_Large.MeasureString("0").Y / 2), 0.5f, SpriteEffects.None, 0);
                    spriteBatch.Draw(image_control_a, new Vector2(1152 - image_control_a.Width, 525), null, Color.White, 0, new Vector2(0, image_control_a.Height / 2), 1, SpriteEffects.None, 0);
                    // Trial mode adds a note to the A hint, since A only opens the marketplace
                    // there.
                    if (Guide.IsTrialMode) spriteBatch.DrawString(Font, "I'm ready to guess (unlock game to guess) ", new Vector2(1152 - image_control_a.Width - Font.MeasureString("I'm ready to guess (unlock game to guess) ").X, 525), Color.LightGreen, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                    else spriteBatch.DrawString(Font, "I'm ready to guess ", new Vector2(1152 - image_control_a.Width - Font.MeasureString("I'm ready to guess ").X, 525), Color.LightGreen, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                    // The B hint is drawn under the same Dream_Phase < 6 condition that Awake_Nav
                    // uses to accept B.
                    if (Dream_Phase < 6)
                    {
                        spriteBatch.Draw(image_control_b, new Vector2(1152 - image_control_b.Width, 575), null, Color.White, 0, new Vector2(0, image_control_b.Height / 2), 1, SpriteEffects.None, 0);
                        spriteBatch.DrawString(Font, "I need more time ", new Vector2(1152 - image_control_b.Width - Font.MeasureString("I need more time ").X, 575), Color.LightCoral, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                    }

                    spriteBatch.Draw(image_akd, new Vector2(640 - image_akd.Width / 2, 435 - image_akd.Height / 2), Color.White);
                }
                else
                {
                    if (Win)
                    {
                        spriteBatch.Draw(image_end, Vector2.Zero, Color.White);
                        spriteBatch.DrawString(Font_Large, "CORRECT!", new Vector2(640, 360), Color.LightBlue, 0, new Vector2(Font_Large.MeasureString("CORRECT!").X / 2, Font_Large.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                        spriteBatch.Draw(image_control_a, new Vector2(1152 - image_control_a.Width, 575), null, Color.White, 0, new Vector2(0, image_control_a.Height / 2), 1, SpriteEffects.None, 0);
                        spriteBatch.DrawString(Font, "Continue ", new Vector2(1152 - image_control_a.Width - Font.MeasureString("Continue ").X, 575), Color.White, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(image_intro4, Vector2.Zero, Color.White);
                        spriteBatch.DrawString(Font_Large, "INCORRECT", new Vector2(340, 491), Color.Red, 0, new Vector2(Font_Large.MeasureString("INCORRECT").X / 2, Font_Large.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                        spriteBatch.Draw(image_control_a, new Vector2(1152 - image_control_a.Width, 145), null, Color.White, 0, new Vector2(0, image_control_a.Height / 2), 1, SpriteEffects.None, 0);
                        spriteBatch.DrawString(Font, "Continue ", new Vector2(1152 - image_control_a.Width - Font.MeasureString("Continue ").X, 145), Color.White, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
                    }
                }
            }
            #endregion

            #region Draw Eyelids
            // Eyelids are two mirrored images with black bands behind them, driven by a value t
            // from 0 (open) to 1 (closed). The top lid moves from y 0 to 360 while its band grows
            // from 20 to 400 pixels tall. The bottom lid and band rise from the bottom edge to
            // 340. At t = 1 the top band reaches y 380 and the bottom band starts at 340, so the
            // screen is black. Waking uses Wake_Counter, blinks and intro scenes use Blink_Y, and
            // the ceiling uses the right trigger.
            if (!Waking_Up)
            {
                if (Is_Blinking || Scene != scene.Ceiling)
                {
                    spriteBatch.Draw(image_eyelid, new Vector2(0, MathHelper.Lerp(0, 360, Blink_Y)), Color.White);
                    spriteBatch.Draw(image_box, new Rectangle(-20, -20, 1300, (int)MathHelper.Lerp(20, 400, Blink_Y)), Color.Black);

                    spriteBatch.Draw(image_eyelid, new Vector2(0, MathHelper.Lerp(720 - image_eyelid.Height, 360 - image_eyelid.Height, Blink_Y)), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically, 0);
                    spriteBatch.Draw(image_box, new Rectangle(-20, (int)MathHelper.Lerp(700, 340, Blink_Y), 1300, 720 - (int)MathHelper.Lerp(700, 340, Blink_Y) + 20), Color.Black);
                }
                else
                {
                    // On the ceiling the right trigger value (0 to 1) closes the eyes directly, so
                    // a half press half closes them.
                    spriteBatch.Draw(image_eyelid, new Vector2(0, MathHelper.Lerp(0, 360, Control.Triggers.Right)), Color.White);
                    spriteBatch.Draw(image_box, new Rectangle(-20, -20, 1300, (int)MathHelper.Lerp(20, 400, Control.Triggers.Right)), Color.Black);

                    spriteBatch.Draw(image_eyelid, new Vector2(0, MathHelper.Lerp(720 - image_eyelid.Height, 360 - image_eyelid.Height, Control.Triggers.Right)), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically, 0);
                    spriteBatch.Draw(image_box, new Rectangle(-20, (int)MathHelper.Lerp(700, 340, Control.Triggers.Right), 1300, 720 - (int)MathHelper.Lerp(700, 340, Control.Triggers.Right) + 20), Color.Black);
                }
            }
            else
            {
                spriteBatch.Draw(image_eyelid, new Vector2(0, MathHelper.Lerp(0, 360, Wake_Counter)), Color.White);
                spriteBatch.Draw(image_box, new Rectangle(-20, -20, 1300, (int)MathHelper.Lerp(20, 400, Wake_Counter)), Color.Black);

                spriteBatch.Draw(image_eyelid, new Vector2(0, MathHelper.Lerp(720 - image_eyelid.Height, 360 - image_eyelid.Height, Wake_Counter)), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically, 0);
                spriteBatch.Draw(image_box, new Rectangle(-20, (int)MathHelper.Lerp(700, 340, Wake_Counter), 1300, 720 - (int)MathHelper.Lerp(700, 340, Wake_Counter) + 20), Color.Black);

                // Dividing by 1.1 on each draw takes Wake_Counter from 1 to below 0.01 in 49
                // draws; waking then ends, and the blink or trigger value takes over.
                Wake_Counter /= 1.1f;
                if (Wake_Counter < 0.01f) Waking_Up = false;
            }
            #endregion
        }

        /// <summary>
        /// Builds the phase's symbol list: one letter texture per character of Killer_Name, plus
        /// random shapes up to Symbols_Max. It shuffles the list into Nightmare.Symbols, then sets
        /// up the first slow path and the first fast image. Init_Phase must already have set
        /// Symbols_Max and filled Fast.
        /// </summary>
        void Nightmare_Init()
        {
            #region Finalize Symbol Arrays
            List<Texture2D> list = new List<Texture2D>();
            Nightmare.Symbols = new Texture2D[Symbols_Max];
            char[] chars = Killer_Name.ToCharArray();
            for (int a = 0; a < chars.Length; a++)
            {
                list.Add(Nightmare_Find_Letter(chars[a].ToString()));
            }

            // Symbols_Max is the name length times 1 or 2, so this adds either as many shapes as
            // there are letters or none; the same shape may be picked more than once.
            for (int a = chars.Length; a < Nightmare.Symbols.Length; a++)
            {
                list.Add(image_symbol_shape[MyMath.GetRandomInteger(0, image_symbol_shape.Length - 1)]);
            }

            // Fills each slot from the remaining list, so every character of the name contributes
            // exactly one entry to Nightmare.Symbols.
            for (int a = 0; a < Symbols_Max; a++)
            {
                int n = MyMath.GetRandomInteger(0, list.Count - 1);
                Nightmare.Symbols[a] = list[n];
                list.RemoveAt(n);
            }
            #endregion

            Nightmare_Slow_Init();
            Nightmare_Fast_Init();
        }

        /// <summary>
        /// Maps a one-letter string to its letter texture, from A at index 0 to Z at index 25; any
        /// other string also gets index 0.
        /// </summary>
        Texture2D Nightmare_Find_Letter(string l)
        {
            if (l == "A") return image_symbol_letter[0];
            else if (l == "B") return image_symbol_letter[1];
            else if (l == "C") return image_symbol_letter[2];
            else if (l == "D") return image_symbol_letter[3];
            else if (l == "E") return image_symbol_letter[4];
            else if (l == "F") return image_symbol_letter[5];
            else if (l == "G") return image_symbol_letter[6];
            else if (l == "H") return image_symbol_letter[7];
            else if (l == "I") return image_symbol_letter[8];
            else if (l == "J") return image_symbol_letter[9];
            else if (l == "K") return image_symbol_letter[10];
            else if (l == "L") return image_symbol_letter[11];
            else if (l == "M") return image_symbol_letter[12];
            else if (l == "N") return image_symbol_letter[13];
            else if (l == "O") return image_symbol_letter[14];
            else if (l == "P") return image_symbol_letter[15];
            else if (l == "Q") return image_symbol_letter[16];
            else if (l == "R") return image_symbol_letter[17];
            else if (l == "S") return image_symbol_letter[18];
            else if (l == "T") return image_symbol_letter[19];
            else if (l == "U") return image_symbol_letter[20];
            else if (l == "V") return image_symbol_letter[21];
            else if (l == "W") return image_symbol_letter[22];
            else if (l == "X") return image_symbol_letter[23];
            else if (l == "Y") return image_symbol_letter[24];
            else if (l == "Z") return image_symbol_letter[25];
            else return image_symbol_letter[0];
        }

        /// <summary>
        /// Nightmare logic, run each update. While Nightmare_Timer runs, it fades in the video,
        /// cycles the drifting Slow images and, after a random delay, flashes a Fast image with a
        /// sound, vibration and one symbol. When the timer ends, normal play wakes the player into
        /// the name grid, while Haunted House mode goes straight into the next phase.
        /// </summary>
        void Nightmare_Nav()
        {
            if (Nightmare_Timer > 0)
            {
                if (Video_Fade > 0) Video_Fade--;

                Nightmare_Timer--;

                #region Slow Image Timer
                // When Slow_Counter reaches Slow_Counter_Max, the next Slow image starts on a new
                // random path, wrapping after the last one.
                Nightmare.Slow_Counter++;
                if (Nightmare.Slow_Counter == Nightmare.Slow_Counter_Max)
                {
                    Nightmare.Slow_Counter = 0;
                    Nightmare.Slow_Image++;
                    if (Nightmare.Slow_Image > Slow.Count - 1) Nightmare.Slow_Image = 0;
                    Nightmare_Slow_Init();
                }
                #endregion
                #region Fast Image Timers
                // The fast image waits Fast_Delay_Max updates, a random value between 600 and 1200
                // set in Nightmare_Fast_Init. One update before it shows, a cue named "hit" plus a
                // random number plays, and the pad vibrates outside Haunted House mode.
                if (Nightmare.Fast_Delay < Nightmare.Fast_Delay_Max)
                {
                    Nightmare.Fast_Delay++;
                    if (Nightmare.Fast_Delay == Nightmare.Fast_Delay_Max - 1)
                    {
                        MySoundBank.PlayCue("hit" + MyMath.GetRandomInteger(0, 4));
                        if (!Haunted_House_Mode) GamePad.SetVibration((PlayerIndex)Primary_Pad, 1, 1);
                    }
                }
                // Shown phase: Fast_Counter runs up to Fast_Counter_Max (30). The move styles jump
                // once to a new random spot at the halfway point, and move_scale also sets Scale
                // to 2. The scale style recomputes Scale each update by Lerp between 1 and 2 on
                // Fast_Counter / Fast_Counter_Max.
                if (Nightmare.Fast_Delay == Nightmare.Fast_Delay_Max)
                {
                    Nightmare.Fast_Counter++;

                    if (Nightmare.Display_Style == display_style.move && !Nightmare.Moved && Nightmare.Fast_Counter >= Nightmare.Fast_Counter_Max / 2)
                    {
                        Nightmare.Moved = true;
                        Nightmare.Fast = new Vector2(MyMath.GetRandomInteger(200, 1080), MyMath.GetRandomInteger(200, 520));
                    }
                    if (Nightmare.Display_Style == display_style.move_scale && !Nightmare.Moved && Nightmare.Fast_Counter >= Nightmare.Fast_Counter_Max / 2)
                    {
                        Nightmare.Moved = true;
                        Nightmare.Fast = new Vector2(MyMath.GetRandomInteger(200, 1080), MyMath.GetRandomInteger(200, 520));
                        Nightmare.Scale = 2f;
                    }
                    if (Nightmare.Display_Style == display_style.scale)
                    {
                        Nightmare.Scale = MathHelper.Lerp(1, 2, Nightmare.Fast_Counter / Nightmare.Fast_Counter_Max);
                    }

                    // At the end the next Fast image and a new delay are set up, and vibration is
                    // stopped in either mode.
                    if (Nightmare.Fast_Counter == Nightmare.Fast_Counter_Max)
                    {
                        Nightmare.Fast_Counter = 0;
                        Nightmare.Fast_Image++;
                        if (Nightmare.Fast_Image > Fast.Count - 1) Nightmare.Fast_Image = 0;
                        Nightmare.Fast_Delay = 0;
                        Nightmare_Fast_Init();
                        GamePad.SetVibration((PlayerIndex)Primary_Pad, 0, 0);
                    }
                }
                #endregion
            }
            else
            {
                if (!Haunted_House_Mode)
                {
                    #region End Video
                    GamePad.SetVibration((PlayerIndex)Primary_Pad, 0, 0);
                    player.Stop();
                    Is_Awake = true;
                    Guess_Killer = true;
                    Ambience.Stop(AudioStopOptions.Immediate);
                    int int_a = MyMath.GetRandomInteger(0, 2);
                    if (int_a == 0) MySoundBank.PlayCue("The Cell_Doctor 04");
                    else if (int_a == 1) MySoundBank.PlayCue("The Cell_Doctor 05");
                    else MySoundBank.PlayCue("The Cell_Doctor 06");
                    #endregion
                }
                else
                {
                    // Haunted House mode never wakes up: the ambience is stopped, and Init_Phase
                    // starts the next phase with a new ambience cue.
                    Ambience.Stop(AudioStopOptions.Immediate);
                    Init_Phase();
                }
            }
        }

        /// <summary>
        /// During the delay before a fast image, this draws the drifting Slow image, darkens it
        /// with black at alpha 170 and lays the video over it. During the flash it draws only the
        /// Fast image in its display style and, outside Haunted House mode, the current symbol.
        /// </summary>
        void Nightmare_Draw()
        {
            if (Nightmare.Fast_Delay < Nightmare.Fast_Delay_Max)
            {
                #region Draw Slow Images
                // The slow image moves along its path by Slow_Counter / Slow_Counter_Max. It uses
                // one colour blend in the first quarter of that time, another in the last quarter,
                // and plain white in between.
                if (Nightmare.Slow_Counter < Nightmare.Slow_Counter_Max / 4) spriteBatch.Draw(Slow[Nightmare.Slow_Image], Vector2.Lerp(Nightmare.Start, Nightmare.Finish, (float)Nightmare.Slow_Counter / (float)Nightmare.Slow_Counter_Max), null, Color.Lerp(Color.Transparent, Color.White, Nightmare.Slow_Counter / (Nightmare.Slow_Counter_Max / 4)), 0, new Vector2(Slow[Nightmare.Slow_Image].Width / 2, Slow[Nightmare.Slow_Image].Height / 2), 1, SpriteEffects.None, 0);
                else if (Nightmare.Slow_Counter > Nightmare.Slow_Counter_Max - Nightmare.Slow_Counter_Max / 4) spriteBatch.Draw(Slow[Nightmare.Slow_Image], Vector2.Lerp(Nightmare.Start, Nightmare.Finish, (float)Nightmare.Slow_Counter / (float)Nightmare.Slow_Counter_Max), null, Color.Lerp(Color.White, Color.Transparent, (Nightmare.Slow_Counter - (Nightmare.Slow_Counter_Max - Nightmare.Slow_Counter_Max / 4)) / (Nightmare.Slow_Counter_Max / 4)), 0, new Vector2(Slow[Nightmare.Slow_Image].Width / 2, Slow[Nightmare.Slow_Image].Height / 2), 1, SpriteEffects.None, 0);
                else spriteBatch.Draw(Slow[Nightmare.Slow_Image], Vector2.Lerp(Nightmare.Start, Nightmare.Finish, (float)Nightmare.Slow_Counter / (float)Nightmare.Slow_Counter_Max), null, Color.White, 0, new Vector2(Slow[Nightmare.Slow_Image].Width / 2, Slow[Nightmare.Slow_Image].Height / 2), 1, SpriteEffects.None, 0);
                #endregion
                spriteBatch.Draw(image_box, new Rectangle(0, 0, 1280, 720), new Color((byte)0, (byte)0, (byte)0, (byte)170));

                #region Draw Video
                // A new frame is taken only while the player is not stopped; otherwise the last
                // one keeps being drawn. Alpha climbs from 0 to 64 as Video_Fade falls from 60 to
                // 0.
                if (player.State != MediaState.Stopped) videoTexture = player.GetTexture();
                if (videoTexture != null) spriteBatch.Draw(videoTexture, new Rectangle(0, 0, 1280, 720), new Color((byte)255, (byte)255, (byte)255, (byte)MathHelper.Lerp(64, 0, Video_Fade / Video_Fade_Max)));
                #endregion
            }
            else
            {
                #region Draw Fast Images
                // Blood blends from white toward red by Fast_Counter / Fast_Counter_Max, and shake
                // adds a random offset between −5 and 5 on each axis every frame. Flicker draws
                // only when MyMath.GetRandomInteger(0, 1) returns 0, and the other styles draw
                // plainly at the position and scale set by Nightmare_Nav.
                if (Nightmare.Display_Style == display_style.blood)
                    spriteBatch.Draw(Fast[Nightmare.Fast_Image], Nightmare.Fast, null, Color.Lerp(Color.White, Color.Red, Nightmare.Fast_Counter / Nightmare.Fast_Counter_Max), 0, new Vector2(Fast[Nightmare.Fast_Image].Width / 2, Fast[Nightmare.Fast_Image].Height / 2), Nightmare.Scale, SpriteEffects.None, 0);
                else if (Nightmare.Display_Style == display_style.shake)
                    spriteBatch.Draw(Fast[Nightmare.Fast_Image], Nightmare.Fast + new Vector2(MyMath.GetRandomInteger(-5, 5), MyMath.GetRandomInteger(-5, 5)), null, Color.White, 0, new Vector2(Fast[Nightmare.Fast_Image].Width / 2, Fast[Nightmare.Fast_Image].Height / 2), Nightmare.Scale, SpriteEffects.None, 0);
                else if (Nightmare.Display_Style == display_style.flicker)
                {
                    if (MyMath.GetRandomInteger(0, 1) == 0)
                        spriteBatch.Draw(Fast[Nightmare.Fast_Image], Nightmare.Fast, null, Color.White, 0, new Vector2(Fast[Nightmare.Fast_Image].Width / 2, Fast[Nightmare.Fast_Image].Height / 2), Nightmare.Scale, SpriteEffects.None, 0);
                }
                else spriteBatch.Draw(Fast[Nightmare.Fast_Image], Nightmare.Fast, null, Color.White, 0, new Vector2(Fast[Nightmare.Fast_Image].Width / 2, Fast[Nightmare.Fast_Image].Height / 2), Nightmare.Scale, SpriteEffects.None, 0);
                #endregion
                #region Draw Symbol
                // The symbol is what the player reads to find the killer; Haunted House mode has
                // no guess, so it is left out there.
                if (!Haunted_House_Mode) spriteBatch.Draw(Nightmare.Symbols[Nightmare.Symbol_Image], Nightmare.Symbol, null, Color.White, 0, new Vector2(Nightmare.Symbols[Nightmare.Symbol_Image].Width / 2, Nightmare.Symbols[Nightmare.Symbol_Image].Height / 2), 1, SpriteEffects.None, 0);
                #endregion
            }
        }

        /// <summary>
        /// Each value 0 to 7 maps to a straight path through the screen for the current Slow image:
        /// the two diagonals, the vertical centre line and the horizontal centre line, each in both
        /// directions.
        /// </summary>
        void Nightmare_Slow_Init()
        {
            int int_a = MyMath.GetRandomInteger(0, 7);
            if (int_a == 0)
            {
                Nightmare.Start = new Vector2(0, 0);
                Nightmare.Finish = new Vector2(1280, 720);
            }
            else if (int_a == 1)
            {
                Nightmare.Start = new Vector2(1280, 720);
                Nightmare.Finish = new Vector2(0, 0);
            }
            else if (int_a == 2)
            {
                Nightmare.Start = new Vector2(1280, 0);
                Nightmare.Finish = new Vector2(0, 720);
            }
            else if (int_a == 3)
            {
                Nightmare.Start = new Vector2(0, 720);
                Nightmare.Finish = new Vector2(1280, 0);
            }
            else if (int_a == 4)
            {
                Nightmare.Start = new Vector2(640, 0);
                Nightmare.Finish = new Vector2(640, 720);
            }
            else if (int_a == 5)
            {
                Nightmare.Start = new Vector2(640, 720);
                Nightmare.Finish = new Vector2(640, 0);
            }
            else if (int_a == 6)
            {
                Nightmare.Start = new Vector2(0, 360);
                Nightmare.Finish = new Vector2(1280, 360);
            }
            else if (int_a == 7)
            {
                Nightmare.Start = new Vector2(1280, 360);
                Nightmare.Finish = new Vector2(0, 360);
            }
        }

        /// <summary>
        /// Sets up the next fast flash: normal size, not yet moved, a random centre within x
        /// 200–1080 and y 200–520, a 30-update display and a delay between 600 and 1200 updates. It
        /// then places the symbol, steps Symbol_Image on and picks a display style.
        /// </summary>
        void Nightmare_Fast_Init()
        {
            Nightmare.Scale = 1;
            Nightmare.Moved = false;
            Nightmare.Fast = new Vector2(MyMath.GetRandomInteger(200, 1080), MyMath.GetRandomInteger(200, 520));
            Nightmare.Fast_Counter_Max = 30;
            Nightmare.Fast_Delay_Max = MyMath.GetRandomInteger(600, 1200);
            // Picks a random symbol centre inside the fast image's bounds, inset by half the
            // symbol's size so the symbol lies within the image. The size used is that of
            // Symbols[Symbol_Image] before the index moves on.
            Nightmare.Symbol = new Vector2(MyMath.GetRandomInteger((int)(Nightmare.Fast.X - Fast[Nightmare.Fast_Image].Width / 2 + Nightmare.Symbols[Nightmare.Symbol_Image].Width / 2), (int)(Nightmare.Fast.X + Fast[Nightmare.Fast_Image].Width / 2 - Nightmare.Symbols[Nightmare.Symbol_Image].Width / 2)), MyMath.GetRandomInteger((int)(Nightmare.Fast.Y - Fast[Nightmare.Fast_Image].Height / 2 + Nightmare.Symbols[Nightmare.Symbol_Image].Height / 2), (int)(Nightmare.Fast.Y + Fast[Nightmare.Fast_Image].Height / 2 - Nightmare.Symbols[Nightmare.Symbol_Image].Height / 2)));
            // The centre is then clamped to x 128–1152 and y 72–648, again keeping half the
            // symbol's size clear of those edges.
            Nightmare.Symbol = new Vector2(MathHelper.Clamp(Nightmare.Symbol.X, 128 + Nightmare.Symbols[Nightmare.Symbol_Image].Width / 2, 1152 - Nightmare.Symbols[Nightmare.Symbol_Image].Width / 2), MathHelper.Clamp(Nightmare.Symbol.Y, 72 + Nightmare.Symbols[Nightmare.Symbol_Image].Height / 2, 648 - Nightmare.Symbols[Nightmare.Symbol_Image].Height / 2));
            // Symbols are shown in their shuffled order, wrapping back to the first after the
            // last.
            Nightmare.Symbol_Image++;
            if (Nightmare.Symbol_Image > Symbols_Max - 1) Nightmare.Symbol_Image = 0;
            // Casts MyMath.GetRandomInteger(0, 6) to display_style, so the value order of that
            // enum decides which styles can come up.
            Nightmare.Display_Style = (display_style)MyMath.GetRandomInteger(0, 6);
        }
        #endregion
        #endregion

        /// <summary>
        /// Title menu: four rows 40 pixels apart starting at y 358, each with a centred button icon
        /// at x 550 and its label at x 580. In trial mode the B row notes that Haunted House mode
        /// needs the full game.
        /// </summary>
        void Draw_Main_Menu()
        {
            int listx = 550,
                textx = listx + 30,
                liststep = 40,
                listy = 358;

            spriteBatch.Draw(image_control_a, new Vector2(listx, listy), null, Color.White, 0, new Vector2(image_control_a.Width / 2, image_control_a.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(Font, "Play", new Vector2(textx, listy), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);

            spriteBatch.Draw(image_control_x, new Vector2(listx, listy + liststep), null, Color.White, 0, new Vector2(image_control_x.Width / 2, image_control_x.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(Font, "How To Play", new Vector2(textx, listy + liststep), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);

            if (Guide.IsTrialMode)
            {
                spriteBatch.Draw(image_control_b, new Vector2(listx, listy + liststep * 2), null, Color.White, 0, new Vector2(image_control_b.Width / 2, image_control_b.Height / 2), 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(Font, "Haunted House Mode (Unlock Game)", new Vector2(textx, listy + liststep * 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(image_control_b, new Vector2(listx, listy + liststep * 2), null, Color.White, 0, new Vector2(image_control_b.Width / 2, image_control_b.Height / 2), 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(Font, "Haunted House Mode", new Vector2(textx, listy + liststep * 2), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
            }

            spriteBatch.Draw(image_control_y, new Vector2(listx, listy + liststep * 3), null, Color.White, 0, new Vector2(image_control_y.Width / 2, image_control_y.Height / 2), 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(Font, "AldaTia", new Vector2(textx, listy + liststep * 3), Text_Color, 0, new Vector2(0, Font.MeasureString("0").Y / 2), 1, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Only records the destination and starts the fade-out; FadeScreen makes the actual
        /// switch.
        /// </summary>
        void FadeTo(state next_state)
        {
            TargetState = next_state;
            FadeTarget = 255;
        }

        /// <summary>
        /// Runs once per Draw. A rising Fade steps by 15, so it hits 255 on the 17th call. There
        /// State becomes TargetState, the new state's setup runs and FadeTarget drops to 0, and the
        /// second block starts lowering Fade in the same call, reaching 0 after 17 steps in all
        /// (255, 240, …, 0). Splash and Help have no setup call.
        /// </summary>
        void FadeScreen()
        {
            if (Fade < FadeTarget)
            {
                Fade += 15;
                if (Fade >= FadeTarget)
                {
                    Fade = FadeTarget;
                    State = TargetState;
                    if (State == state.Title) Init_Title();
                    if (State == state.MIROVIA) MIROVIA_Init();
                    if (State == state.Play) Init_Level();
                    FadeTarget = 0;
                }
            }
            // With Fade and FadeTarget both 0, this step lowers Fade to −15 and the clamp restores
            // 0, so the idle state holds.
            if (Fade >= FadeTarget)
            {
                Fade -= 15;
                if (Fade <= FadeTarget) Fade = FadeTarget;
            }
        }

        #region Error Handling
        /// <summary>
        /// Queues a message box for Error_Show; nothing is shown before the next Update. Inside
        /// this method the parameter named player hides the VideoPlayer field.
        /// </summary>
        void Error_Call(PlayerIndex player, string title, string text, List<string> buttons, MessageBoxIcon alert)
        {
            Error.Player = player;
            Error.Show = true;
            Error.Requested = true;
            Error.Title = title;
            Error.Text = text;
            Error.Buttons = buttons;
            Error.Alert = alert;
        }

        /// <summary>
        /// Opens the queued message box through the Guide when it is free, then polls its result
        /// each update. When the box completes with button 1 on the quit dialog, this stops
        /// vibration, video, voice lines and ambience, refreshes the cues and fades to Title. Every
        /// other result only closes the request.
        /// </summary>
        void Error_Show()
        {
            if (Error.Show)
            {
                if (!Guide.IsVisible && Error.Requested)
                {
                    // If opening the box throws, the request is dropped so navigation can
                    // continue; for a disconnected pad, Play_Nav simply raises it again.
                    try
                    {
                        Error.Result = Guide.BeginShowMessageBox(Error.Player, Error.Title, Error.Text, Error.Buttons, 0, Error.Alert, null, null);
                        Error.Requested = false;
                    }
                    catch
                    {
                        Error.Show = false;
                    }
                }

                // Requested is false once the box is open, and IsCompleted stays false while the
                // box is still on screen.
                if (!Error.Requested)
                {
                    if (Error.Result.IsCompleted)
                    {
                        int? choice = null;
                        // The quit dialog is identified by its text. choice is null when the box
                        // closed without a button choice, which keeps the game running.
                        if (Error.Text == "QUIT GAME?")
                        {
                            choice = Guide.EndShowMessageBox(Error.Result);
                            if (choice != null)
                            {
                                if (choice == 1)
                                {
                                    GamePad.SetVibration((PlayerIndex)Primary_Pad, 0, 0);
                                    player.Stop();
                                    for (int a = 0; a < Detective.Length; a++)
                                    {
                                        Detective[a].Stop(AudioStopOptions.Immediate);
                                        Detective[a] = MySoundBank.GetCue("The Cell_Detective 0" + (a + 1).ToString());
                                    }
                                    for (int a = 0; a < Doctor.Length; a++)
                                    {
                                        Doctor[a].Stop(AudioStopOptions.Immediate);
                                        Doctor[a] = MySoundBank.GetCue("The Cell_Doctor 0" + (a + 1).ToString());
                                    }
                                    Ambience.Stop(AudioStopOptions.Immediate);
                                    Ambience = MySoundBank.GetCue("ambience1");
                                    FadeTo(state.Title);
                                }
                            }
                        }
                        else Guide.EndShowMessageBox(Error.Result);
                        Error.Show = false;
                    }
                }
            }
        }
        #endregion
    }
}
