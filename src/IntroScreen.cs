/*
 * Runs a timed intro sequence before the main menu. LoadContent starts a Stopwatch, the intro
 * video and the start-up cue, then registers three particle systems with the game. Update reads
 * the whole seconds elapsed and, one step per update, stops the video, sets off an explosion,
 * starts the title music, and later moves to the main menu. Draw renders whichever stage the flags
 * set by Update describe. moveOnToMenuScreen stops and disposes the video player, removes the
 * particle systems and loads MainMenu through LoadingScreen.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;

#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Plays the intro video and title sequence, then moves on to the main menu.
    /// </summary>
    class IntroScreen : GameScreen
    {
        #region Fields
        
        /// <summary>
        /// Thresholds are in whole seconds and are compared with a strict greater-than, so a step
        /// set to 5 first fires once the count reaches 6.
        /// </summary>
        const int HOLD_INTROSCREEN = 20;
        const int BeginExplosionSound = 5;
        const int BeginSirenSound = 9;
        /// <summary>
        /// This equals BeginSirenSound, so both steps become due in the same second; the else-if
        /// chain in Update sets the siren flag on one update and starts the music on the next.
        /// </summary>
        const int BeginMusicSound = 9;
        const int HideTitleMessage = 12;

        SpriteBatch spriteBatch;
        Sprite TitleMessage;
        Sprite KaptureMessage;
        Sprite KaptureMessageFlash;
        Sprite Intro;
        Sprite IntroOriginal;
        Cue IntroMusic;
        Cue CueExplosion;
        Cue StartUpMusic;
        /// <summary>
        /// These one-shot flags make sure each timeline step fires only once; Draw reads them to
        /// choose what to render.
        /// </summary>
        bool titleInMotion = false;
        bool showTitleFlash = false;
        /// <summary>
        /// Despite its name this holds a full position. Update uses only its Y as the stopping
        /// point of the slide, and the flash sprite is placed at it.
        /// </summary>
        Vector2 KaptureMessageDestinationYPos;
        bool CueExplosionPlayed = false;
        bool CueShatterPlayed = false;
        bool CueSirenPlayed = false;
        bool CueMusicPlayed = false;
        bool IsTitleMessageHidden = false;

        AudioEngine audioEngine;
        WaveBank waveBank;
        SoundBank soundBank;
        /// <summary>
        /// The Stopwatch measures wall-clock time from LoadContent, not game time, so it keeps
        /// counting while the screen is inactive.
        /// </summary>
        Stopwatch stopWatch = new Stopwatch();
        TimeSpan timePassed;
        SpriteFont spriteFont;
        ContentManager content;
        Viewport vp;

        VideoPlayer videoplayer = new VideoPlayer();
        Video video;
        /// <summary>
        /// Draw shows video frames while this is true; the explosion step clears it.
        /// </summary>
        bool isVideoPlaying = true;

        ExplosionParticleSystemForIntro explosion;
        ExplosionSmokeParticleSystem smoke;
        SmokePlumeParticleSystem smokePlume;
        Vector2 explosionPosition;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public IntroScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// The intro screen ignores user input; only a missing input state is rejected.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// The Stopwatch is started before the assets load, so load time counts toward the timeline
        /// thresholds.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            stopWatch.Start();

            Intro = new Sprite();
            Intro.Scale = 1f;
            IntroOriginal = new Sprite();
            IntroOriginal.Scale = 1f;
            TitleMessage = new Sprite();
            TitleMessage.Scale = 1f;
            KaptureMessage = new Sprite();
            KaptureMessage.Scale = 1f;
            KaptureMessageFlash = new Sprite();
            KaptureMessageFlash.Scale = 1f;

            audioEngine = new AudioEngine(@"Content\Audio\SpaceShipAudio.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");
            vp = ScreenManager.GraphicsDevice.Viewport;

            // This resets the game's elapsed time so the slow load is not treated as a long frame
            // that needs catching up.
            ScreenManager.Game.ResetElapsedTime();
            spriteBatch = ScreenManager.SpriteBatch;
            
            Intro.LoadContent(content, "Newspapers");
            // Centres the sprite. The integer division runs before the float cast, so an odd
            // difference is truncated: (1280-801)/2 gives 239.
            Intro.Position = new Vector2((float)((vp.Width - Intro.mSpriteTexture.Width) / 2), (float)((vp.Height - Intro.mSpriteTexture.Height) / 2));
            
            IntroOriginal.LoadContent(content, "TitleScreen");
            IntroOriginal.Position = new Vector2((float)((vp.Width - Intro.mSpriteTexture.Width) / 2), (float)((vp.Height - Intro.mSpriteTexture.Height) / 2));

            TitleMessage.LoadContent(content, "TitleMessage");
            TitleMessage.Position = new Vector2((float)((vp.Width - TitleMessage.mSpriteTexture.Width) / 2), (float)((vp.Height - TitleMessage.mSpriteTexture.Height) / 2));
            
            KaptureMessage.LoadContent(content, "KaptureMessage");
            // The message starts right-aligned to the title-safe area and 100 pixels above the top
            // of the screen, ready to slide down.
            KaptureMessage.Position = new Vector2((float)(vp.TitleSafeArea.Right - KaptureMessage.mSpriteTexture.Width), -100);
            // The stop point places the sprite's top one third of its height above the safe-area
            // bottom: a bottom of 680 and a height of 300 give 580.
            KaptureMessageDestinationYPos = new Vector2(vp.TitleSafeArea.Right - KaptureMessage.mSpriteTexture.Width, (vp.TitleSafeArea.Bottom - (KaptureMessage.mSpriteTexture.Height / 3)));
            
            KaptureMessageFlash.LoadContent(content, "KaptureMessageFlash");
            KaptureMessageFlash.Position = KaptureMessageDestinationYPos;

            spriteFont = content.Load<SpriteFont>("Arial");
            
            IntroMusic = soundBank.GetCue("Title");
            StartUpMusic = soundBank.GetCue("StartUp");
            CueExplosion = soundBank.GetCue("Explosion");
            
            // The particle systems are added to Game.Components, so the game updates and draws
            // them apart from this screen until removeParticleSystemComponents removes them.
            explosion = new ExplosionParticleSystemForIntro(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosion);

            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);

            smokePlume = new SmokePlumeParticleSystem(ScreenManager.Game, BeginSirenSound);
            ScreenManager.Game.Components.Add(smokePlume);

            video = content.Load<Video>("Intro");

            videoplayer.Play(video);

            StartUpMusic.Play();
            
            // Ensure that all gamers are set for Presence On
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                // Set the unique presence mode
                gamer.Presence.PresenceMode = GamerPresenceMode.TimeAttack;
            }
        }

        /// <summary>
        /// Unloads every asset loaded through this screen's own ContentManager, including the
        /// textures, font and video.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Emits a single burst of explosion and smoke particles at the given point.
        /// </summary>
        private void UpdateExplosions(Vector2 explosionPosition)
        {
            explosion.AddParticles(explosionPosition);
            smoke.AddParticles(explosionPosition);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                               bool coveredByOtherScreen)
        {
            // base.Update runs first because it updates the transition state that IsActive depends
            // on.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (IsActive)
            {
                timePassed = stopWatch.Elapsed;
                // Only minutes and seconds are combined: 1 minute 3.7 seconds gives 63.
                int currentSeconds = (timePassed.Minutes * 60) + timePassed.Seconds;
                // The else-if chain runs at most one timeline step per update.
                if ((currentSeconds > BeginExplosionSound) && (!CueExplosionPlayed))
                {
                    if (videoplayer.State == MediaState.Playing)
                    {
                        videoplayer.Stop();
                    }
                    isVideoPlaying = false;

                    UpdateExplosions(new Vector2(vp.Width / 2, vp.Height / 2));
                    CueExplosion.Play();
                    CueExplosionPlayed = true;
                }
                else if ((currentSeconds > BeginSirenSound) && (!CueSirenPlayed))
                {
                    CueSirenPlayed = true;
                }
                else if ((currentSeconds > BeginMusicSound) && (!CueMusicPlayed))
                {
                    IntroMusic.Play();
                    CueMusicPlayed = true;
                    titleInMotion = true;
                }
                else if ((stopWatch.IsRunning) && (currentSeconds > HOLD_INTROSCREEN))
                {
                    moveOnToMenuScreen();
                }

                // From 13 seconds onward the title message is hidden, and Draw moves to the
                // title-music scene.
                if (currentSeconds > HideTitleMessage)
                {
                    IsTitleMessageHidden = true;
                }

                if (titleInMotion)
                {
                    // The message moves one pixel per update. At 60 updates a second, going from
                    // -100 to 580 takes 680 updates, about 11.3 seconds.
                    KaptureMessage.Position.Y += 1;
                    KaptureMessage.Update(gameTime, Vector2.Zero, Vector2.Zero); 

                    // When the message reaches its stop point the slide ends and the flash is
                    // requested.
                    if (KaptureMessage.Position.Y >= KaptureMessageDestinationYPos.Y)
                    {
                        titleInMotion = false;
                        showTitleFlash = true;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();

            if (isVideoPlaying)
            {
                Texture2D texture = videoplayer.GetTexture();

                spriteBatch.Draw(texture, new Rectangle(0, 0, vp.Width, vp.Height), Color.White);
            }

            // The title message appears from the explosion until it is hidden. Between 10 and 12
            // seconds this branch wins even though the music has started.
            if ((CueExplosionPlayed) && (!IsTitleMessageHidden))
            {
                TitleMessage.Draw(spriteBatch);
            }
            else if (CueMusicPlayed)
            {
                spriteBatch.Draw(Intro.mSpriteTexture, new Rectangle(0, 0, vp.Width, vp.Height), Color.White);
                // Draws only the top strip of TitleScreen, down to the message's current Y, over
                // Newspapers, so the title screen is revealed as the message descends.
                spriteBatch.Draw(IntroOriginal.mSpriteTexture, new Rectangle(0, 0, vp.Width, (int)KaptureMessage.Position.Y), new Rectangle(0, 0, vp.Width, (int)KaptureMessage.Position.Y), Color.White);
                KaptureMessage.Draw(spriteBatch);
            }

            if (showTitleFlash)
            {
                KaptureMessageFlash.Draw(spriteBatch);
                // The flag is cleared after one draw, so the flash shows for a single frame.
                showTitleFlash = false;
            }

            spriteBatch.End();

            // While the screen is transitioning, the back buffer is darkened in proportion to the
            // transition.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Removing the systems from Game.Components stops the game from updating and drawing them
        /// after the intro.
        /// </summary>
        private void removeParticleSystemComponents()
        {
            ScreenManager.Game.Components.Remove(explosion);
            ScreenManager.Game.Components.Remove(smoke);
            ScreenManager.Game.Components.Remove(smokePlume);
        }

        private void moveOnToMenuScreen()
        {
            if (videoplayer.State == MediaState.Playing)
            {
                videoplayer.Stop();
            }
            // The player is disposed here, so this screen must not draw video frames after this
            // call.
            videoplayer.Dispose();

            removeParticleSystemComponents();

            // Hands control to MainMenu through LoadingScreen, passing false as its flag.
            LoadingScreen.Load(ScreenManager, false, new GameScreen[] { new MainMenu() });
        }
        #endregion
    }
}
