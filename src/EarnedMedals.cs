/*
 * Shows a player profile's medal board: one medal sheet centred on screen, with a locked-medal
 * overlay stamped over each slot whose profile flag is false, on a background that fades with the
 * screen transition. LoadContent builds the sprites and caches the sprite batch and viewport that
 * Draw relies on, so it has to run before the first Draw. Update counts whole seconds from the
 * first update and, once more than the screen manager's chapter-name display time has passed,
 * hides the header band that Draw paints last. Pressing B on any of the four gamepads exits the
 * screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    class EarnedMedals : GameScreen
    {
        #region Fields

        /// <summary>
        /// Sprite over the chapter-name texture; Draw uses only one 1000x100 band of it, starting
        /// at y=101, and only while timeToRemoveChapterName is false.
        /// </summary>
        Sprite Header;
        /// <summary>
        /// Set once by Update and never cleared, so the header stays hidden for the rest of this
        /// screen's life.
        /// </summary>
        bool timeToRemoveChapterName = false;
        /// <summary>
        /// Whole seconds of total game time at the first Update. Zero doubles as "not yet
        /// recorded", so a screen first updated during the game's first second keeps re-recording
        /// until the count passes 0.
        /// </summary>
        int entryTime = 0;
        /// <summary>
        /// Whole seconds of total game time at the latest Update, compared against entryTime.
        /// </summary>
        int elapsedSeconds2 = 0;

        /// <summary>
        /// Profile whose medal flags decide which slots Draw covers with the locked overlay.
        /// </summary>
        ScreenManager.PlayerProfile agentProfile;

        /// <summary>
        /// One texture holding all twenty medals in a 5 by 4 grid; the slot offsets below are
        /// measured from its top-left corner.
        /// </summary>
        Sprite MedalSheet;
        /// <summary>
        /// Single overlay image stamped over each slot whose medal has not been earned.
        /// </summary>
        Sprite LockedMedals;

        /// <summary>
        /// Content manager owned by this screen, so UnloadContent frees these assets without
        /// touching the game's own content.
        /// </summary>
        ContentManager content;

        SpriteBatch spriteBatch;
        Texture2D backgroundTexture;
        /// <summary>
        /// Captured once in LoadContent and used by Draw to size the background, so a later change
        /// of viewport is not picked up.
        /// </summary>
        Viewport vp;


        /// <summary>
        /// Top-left corners of the medal slots relative to MedalSheet.Position, in rows of five:
        /// columns at x 13, 151, 290, 425 and 561, and rows near y 5, 138, 270 and 400, with a few
        /// slots a pixel or two higher.
        /// </summary>
        Vector2 offsetMedal11_MOH = new Vector2(13, 5);
        Vector2 offsetMedal12_TotalWipeOut = new Vector2(151, 5);
        Vector2 offsetMedal13_FlyingBully = new Vector2(290, 5);
        Vector2 offsetMedal14_Terminator = new Vector2(425, 5);
        Vector2 offsetMedal15_Eliminator = new Vector2(561, 5);

        Vector2 offsetMedal21_SharpShooter = new Vector2(13, 138);
        Vector2 offsetMedal22_Strategists = new Vector2(151, 136);
        Vector2 offsetMedal23_IRuleTheRoads = new Vector2(290, 136);
        Vector2 offsetMedal24_SurgicalStrikes = new Vector2(425, 136);
        Vector2 offsetMedal25_SmartTrader = new Vector2(561, 136);

        Vector2 offsetMedal31_AceCombatant = new Vector2(13, 270);
        Vector2 offsetMedal32_ElusiveCombatant = new Vector2(151, 270);
        Vector2 offsetMedal33_BullsEye = new Vector2(290, 268);
        Vector2 offsetMedal34_Competitor = new Vector2(425, 270);
        Vector2 offsetMedal35_GrenadeExpert = new Vector2(561, 270);

        Vector2 offsetMedal41_Perseverance = new Vector2(13, 400);
        Vector2 offsetMedal42_WellTrained = new Vector2(151, 400);
        Vector2 offsetMedal43_SuperStar = new Vector2(290, 400);
        Vector2 offsetMedal44_TeamPlayer = new Vector2(425, 400);
        Vector2 offsetMedal45_PillarOfStength = new Vector2(561, 400);
        #endregion

        #region Initialization
        /// <summary>
        /// Only stores the profile and sets 0.3-second transitions each way; all assets wait for
        /// LoadContent.
        /// </summary>
        public EarnedMedals(ScreenManager.PlayerProfile selectedProfile)
        {
            agentProfile = selectedProfile;

            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);
        }
      

        #endregion

        #region Handle Input
        /// <summary>
        /// Reads the gamepads directly rather than through the InputState passed in, which is only
        /// checked for null; B held on any of the four pads exits the screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for all players.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                GamePadState currentState = GamePad.GetState(i);

                if (currentState.IsButtonDown(Buttons.B) || GamePad.GetState(i).IsButtonDown(Buttons.B))
                {
                    ExitScreen();
                }
            }
        }
        #endregion

        #region Load and Unload Content
        public override void LoadContent()
        {
            // Creates the manager only when none exists, so a repeated LoadContent reuses the same
            // one.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            spriteBatch = ScreenManager.SpriteBatch;
            vp = ScreenManager.GraphicsDevice.Viewport;

            MedalSheet = new Sprite();
            MedalSheet.Scale = 1.0f;
            MedalSheet.LoadContent(content, "AwardedMedals");
            // Centres the sheet with integer division: for example, a 700x530 texture in a
            // 1280x720 viewport lands at (290, 95), and every locked overlay position is built
            // from this point.
            MedalSheet.Position = new Vector2((vp.Width - MedalSheet.mSpriteTexture.Width) / 2,
                                             (vp.Height - MedalSheet.mSpriteTexture.Height) / 2);

            LockedMedals = new Sprite();
            LockedMedals.Scale = 1.0f;
            // No position is set here, because Draw places each copy at the sheet position plus a
            // slot offset.
            LockedMedals.LoadContent(content, "LockedMedals");

            Header = new Sprite();
            Header.Scale = 1.0f;
            Header.LoadContent(content, "ChapterNames");

            // Centred horizontally on the full texture width and vertically for a 100-pixel-tall
            // band: on a 720-pixel viewport y = (720 - 100) / 2 = 310, matching the 100-high
            // source rectangle that Draw uses.
            Header.Position = new Vector2((vp.Width - Header.mSpriteTexture.Width) / 2,
                                             (vp.Height - 100) / 2);

            backgroundTexture = content.Load<Texture2D>("background");
        }

        public override void UnloadContent()
        {
            // Frees everything loaded through this screen's own manager; the shared sprite batch
            // taken from ScreenManager is not part of it.
            content.Unload();
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // Passes false for coveredByOtherScreen, so the base class always treats this screen
            // as uncovered, whatever the caller reports.
            base.Update(gameTime, otherScreenHasFocus, false);



            // Once the header is hidden, the timing below is skipped entirely.
            if (!timeToRemoveChapterName)
            {
                if (entryTime.Equals(0))
                {
                    // The cast truncates to whole seconds, so the delay is measured with up to a
                    // second of slack.
                    entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                }

                elapsedSeconds2 = (int)gameTime.TotalGameTime.TotalSeconds;
                // Uses a strict greater-than on whole seconds: with a display time of 3 and entry
                // at 10 s, the header goes once the count reaches 14 s.
                if (elapsedSeconds2 - entryTime > this.ScreenManager.ChapterNameDisplayTime)
                {
                    timeToRemoveChapterName = true;
                }
            }
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            // Stretches the background to the viewport captured at load time.
            Rectangle fullScreen = new Rectangle(0, 0, vp.Width, vp.Height);
            // TransitionAlpha scales only the grey tint of the background, so the background fades
            // with transitions while the medals and header are drawn at full colour.
            byte fade = TransitionAlpha;

            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // The default Begin draws in call order, so later draws cover earlier ones:
            // background, then sheet, then locked overlays, then header.
            spriteBatch.Begin();

            //draw background
            spriteBatch.Draw(backgroundTexture, fullScreen, new Color(fade, fade, fade));

            //Draw Earned Medals
            MedalSheet.Draw(spriteBatch);

            //Draw Locked Medals

                   
            if (!agentProfile.Medal11_MOH)
            {
                // Each block stamps the overlay at the sheet position plus one slot offset, using
                // the LockedMedals Size as the source rectangle; when the flag is true the earned
                // medal on the sheet shows through.
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal11_MOH,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal12_TotalWipeOut)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                MedalSheet.Position + offsetMedal12_TotalWipeOut,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal13_FlyingBully)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal13_FlyingBully,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal14_Terminator)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal14_Terminator,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            // Each slot's placement comes from the offset written in its block, not from the
            // number in the flag's name.
            if (!agentProfile.Medal21_Eliminator)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal15_Eliminator,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal22_SharpShooter)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal21_SharpShooter,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal23_Strategists)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                MedalSheet.Position + offsetMedal22_Strategists,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal24_IRuleTheRoads)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal23_IRuleTheRoads,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal31_SurgicalStrikes)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal24_SurgicalStrikes,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal32_SmartTrader)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal25_SmartTrader,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal33_AceCombatant)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal31_AceCombatant,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal34_ElusiveCombatant)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal32_ElusiveCombatant,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal41_BullsEye)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal33_BullsEye,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal42_Competitor)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal34_Competitor,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal43_GrenadeExpert)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal35_GrenadeExpert,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal44_Perseverance)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal41_Perseverance,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal51_WellTrained)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal42_WellTrained,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal52_SuperStar)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal43_SuperStar,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal53_TeamPlayer)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal44_TeamPlayer,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!agentProfile.Medal54_PillarOfStength)
            {
                spriteBatch.Draw(LockedMedals.mSpriteTexture,
                                 MedalSheet.Position + offsetMedal45_PillarOfStength,
                                 new Rectangle?(LockedMedals.Size),
                                 Color.White);
            }

            if (!timeToRemoveChapterName)
            {
                // Draws the 1000x100 band at y=101 of the chapter-name texture at Header.Position
                // with no rotation or scaling, after everything else so it sits on top.
                spriteBatch.Draw(Header.mSpriteTexture, // spriteTexture,
                                 Header.Position, // position,
                                 new Rectangle(0, 101, 1000, 100), // sourceRectangle,
                                 Color.White, // color,
                                 0, // rotation,
                                 Vector2.Zero, // origin,
                                 1f, // scale, 
                                 SpriteEffects.None, // effects,
                                 0);// layerDepth 
                
            }


            spriteBatch.End();
        }
        #endregion

    }
}
