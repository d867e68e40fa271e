/*
 * Shows a waiting screen while a saved mission started by a leader with an accomplice is resumed,
 * and sends play on to the screen for the saved stage. Update records when the screen first ran
 * and, after a short hold, sets timeToMoveOn, which HandleInput needs before it reads any gamepad.
 * The leader's controller (ActiveControllers[0]) can press Y to go on alone, while another
 * controller signed in with the gamertag saved as SubordinateName can press X to join. A
 * successful join loads the accomplice's profile and mission stats from storage, then resumes at
 * the leader's StageLevel. Draw paints the background, the help image and a shadowed waiting
 * message.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace GameStateManagement
{
    class TwoPlayerResume : GameScreen
    {        
        GameTime elapsedTime = new GameTime();
        
        Sprite HelicopterBackground; // the background image with the characters are
        /// <summary>
        /// Set when the controller pressing X is signed in with a gamertag other than the saved
        /// SubordinateName, and cleared by a B press when the popup is closed.
        /// </summary>
        private bool isThereAnAccompliceMismatch;
        private SpriteBatch spriteBatch;
        private Sprite HelpScreen;
        private SpriteFont spriteFont;
        private ContentManager content;
        /// <summary>
        /// Starts false and is set by Update once the hold has passed; nothing shown sets it back
        /// to false.
        /// </summary>
        private bool timeToMoveOn;
        /// <summary>
        /// Whole seconds of total game time at the first Update; 0 counts as "not yet recorded", so
        /// an entry inside the first game second is recorded again on later frames.
        /// </summary>
        private int entryTime;
        private int elapsedSeconds;
        private Random random = new Random();
        private Vector2 shadowOffset = Vector2.One;

        // if one player decides to resume, what does the other player have to say about it?
        private string missionObjective = String.Empty;
        
        // temporarily have a wait timer so that both players are able to see what is happening before
        // any input is allowed by the user.
        private int holdMe = 1;

        // text that has to be said in order to move on..
        string expectedAccompliceText = String.Empty;

        /// <summary>
        /// Half-second transitions on and off, so the fade applied at the end of Draw runs over
        /// that time.
        /// </summary>
        public TwoPlayerResume()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        public override void HandleInput(InputState input)
        {
            

            // Input is rejected with an exception rather than ignored, before the time gate is
            // checked.
            if (input == null)
                throw new ArgumentNullException("input");
            // Check for the buttons of all players
            if (timeToMoveOn)
            {
                // Polls all four gamepads directly instead of reading InputState, and checks Y,
                // then X, then B for each controller in turn.
                for (PlayerIndex currentPlayer = PlayerIndex.One; currentPlayer <= PlayerIndex.Four; currentPlayer++)
                {
                    // Y only counts for the leader, whose choice ends the two-player setup and
                    // resumes the single-player screen for the same stage.
                    if (GamePad.GetState(currentPlayer).Buttons.Y == ButtonState.Pressed)
                    {
                        // only by the agent who initiated to play
                        if (ScreenManager.ActiveControllers[0] == currentPlayer)
                        {
                            // quit the game
                             ScreenManager.Is2PlayerGame = false;

                             // delete the stats of the subordinate so that he/she can create a new game.
                             StorageHandler.DeleteCurrentMissionGameStats(ScreenManager.StorageDisk, ScreenManager.ActiveControllers[1], false);
                              // The subordinate's saved stats are deleted before the stage screen
                              // is loaded, so that player can start a new game.
                              resumeSinglePlayerMission();

                             //only one player can make a choice here.
                             return;
                        }

                        // A Y press from any other controller stops the scan, so controllers after
                        // it are not checked this frame.
                        break;
                    }
                    // let us check if that player is the right guy/girl!
                    if (GamePad.GetState(currentPlayer).Buttons.X == ButtonState.Pressed)
                    {
                        // only by the agent who did not initiate to play
                        if (ScreenManager.ActiveControllers[0] != currentPlayer)
                        {
                            // check if the selected player is really the accomplice
                            if (SignedInGamer.SignedInGamers[currentPlayer] != null)

                                if (SignedInGamer.SignedInGamers[currentPlayer].Gamertag == ScreenManager.LeaderMissionStats.SubordinateName)
                                {
                                    // now recognize that the subordinate is a player in two player mode.
                                    ScreenManager.Is2PlayerGame = true;
                                    // we need to get his side of the storyline for the 2 person mode in case he has already played the game
                                    ScreenManager.ActiveControllers[1] = currentPlayer;

                                    // Without a connected storage device, the subordinate's
                                    // profile and stats are not loaded, but the two-player mission
                                    // still starts below.
                                    if (ScreenManager.StorageDisk != null && ScreenManager.StorageDisk.IsConnected)
                                    {
                                        // retrieve subordinate profile
                                        ScreenManager.SubordinateProfile = RetrievePlayerProfile(ScreenManager.StorageDisk, ScreenManager.ActiveControllers[1]);
                                        // for getting subordinate stats
                                        bool hasNoConnection = false;
                                        // hasNoConnection is passed by reference, but its value is
                                        // not read afterwards.
                                        ScreenManager.SubordinateMissionStats = StorageHandler.ResumeSavedMission(ScreenManager.StorageDisk, ScreenManager.ActiveControllers[1],
                                                ref hasNoConnection, false);
                                    }

                                    // whether subordinate has started a mission or not, begin two person mission mode at leader's position of the mission
                                    resumeTwoPlayerMission();

                                    // Returning here stops the scan so that no other controller's
                                    // buttons are handled after the new screen is queued.
                                    return;
                                }
                                else
                                {
                                    // mismatch of subordinate
                                    this.isThereAnAccompliceMismatch = true;
                                    // The popup stays open until some controller presses B, which
                                    // clears the mismatch flag.
                                    ScreenManager.PopUpInformation("Oops! The agent trying to resume as an accomplice is not the\nsame subordinate who originally participated in the mission.");
                                    return;
                                }
                            else
                            {
                                // no one is signed in the selected slot so show the sign in guide
                                if (Guide.IsVisible)
                                    break;
                                else

                                    Guide.ShowSignIn(1, false);

                                // After the sign-in guide is shown, the method returns. If the
                                // guide is already visible, the break above ends the scan instead.
                                return;
                            }
                        }

                        // Reached when the leader presses X, which has no effect. The scan stops
                        // without checking later controllers.
                        break;
                    }

                    // B from any controller closes the popup, whether or not a mismatch was shown.
                    if (GamePad.GetState(currentPlayer).Buttons.B == ButtonState.Pressed)
                    {
                        isThereAnAccompliceMismatch = false;
                        ScreenManager.ClosePopUp();
                        return;
                    }
                }
            }

        }
        #region Work with Profile

        /// <summary>
        /// Reads "&lt;gamertag&gt;_Profile.sav" from the "Kapture" container as XML. If the device
        /// is missing or disconnected, the file does not exist, or anything throws (including a
        /// null signed-in gamer for the controller), the caller gets a new, empty PlayerProfile.
        /// </summary>
        public ScreenManager.PlayerProfile RetrievePlayerProfile(StorageDevice device, PlayerIndex currentController)
        {
            ScreenManager.PlayerProfile playerProfile = new ScreenManager.PlayerProfile();
            try
            {
                if (device == null || !device.IsConnected)
                    return playerProfile;
                // The container is disposed when the block ends, on every return path.
                using (StorageContainer openContainer = device.OpenContainer("Kapture"))
                {
                    try
                    {
                        // The file name is built from the gamertag on the given controller; for
                        // example, the gamertag "Agent" gives "Agent_Profile.sav" inside the
                        // container's path.
                        string fileName = Path.Combine(openContainer.Path,
                     SignedInGamer.SignedInGamers[currentController].Gamertag + "_Profile.sav"); // store profile stats     

                        if (File.Exists(fileName))
                        {
                            using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(ScreenManager.PlayerProfile));
                                playerProfile = (ScreenManager.PlayerProfile)serializer.Deserialize(stream);
                                stream.Close();
                            }
                            return playerProfile;
                        }
                        else
                            return playerProfile; // return empty profile
                    }
                    catch (Exception e)
                    {
                        // The rethrow is caught by the outer catch, so a failed read still ends in
                        // the empty profile returned below.
                        throw e;
                    }
                }

            }
            catch (Exception)
            {
                // no connection
            }
            return playerProfile;


        }

        #endregion
        /// <summary>
        /// The ContentManager is created only once, so loading again reuses it. UnloadContent frees
        /// everything it loaded.
        /// </summary>
        public override void LoadContent()
        {            

            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            HelpScreen = new Sprite();
            HelpScreen.Scale = 1.0f;
            HelpScreen.LoadContent(this.content, "AccompliceSignIn");

            // Centres the help image using integer division; for example, a 1280x720 viewport and
            // an 800x400 texture give the position (240, 160).
            HelpScreen.Position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - HelpScreen.mSpriteTexture.Width / 2,
                (float)(ScreenManager.GraphicsDevice.Viewport.Height / 2 - HelpScreen.mSpriteTexture.Height / 2));

            HelicopterBackground = new Sprite();
            HelicopterBackground.Scale = 1.0f;
            HelicopterBackground.LoadContent(this.content, "HelicopterForMissionBriefing");

            HelicopterBackground.Position = new Vector2(((viewport.Width - HelicopterBackground.mSpriteTexture.Width) / 2),
                (viewport.Height - HelicopterBackground.mSpriteTexture.Height) / 2);

            // stop processor until everything is loaded
            this.ScreenManager.Game.ResetElapsedTime();

            // The SpriteBatch belongs to the ScreenManager and is shared with other screens, so
            // only Begin/End is called on it here.
            spriteBatch = ScreenManager.SpriteBatch;

            spriteFont = content.Load<SpriteFont>("Arial");


            // SubordinateName comes from the leader's saved stats, so LeaderMissionStats must be
            // loaded before this screen is added.
            expectedAccompliceText = String.Format("'Waiting for {0} to join to continue the mission.", ScreenManager.LeaderMissionStats.SubordinateName);

        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            
            // The base call advances the transition state that Draw reads through
            // TransitionPosition and TransitionAlpha.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (this.entryTime.Equals(0))
                this.entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

            this.elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

            // With holdMe at 1, input unlocks once the whole-second difference reaches 2. For
            // example, an entry at 10.9s truncates to 10, so input unlocks at 12.0s, about 1.1s
            // later.
            if ((elapsedSeconds - entryTime) > holdMe)
            {
                
                timeToMoveOn = true;
            }

            
        }


        /// <summary>
        /// Items are drawn back to front: the helicopter background, then the help image, then the
        /// text on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

           this.HelicopterBackground.Draw(spriteBatch);

           this.HelpScreen.Draw(spriteBatch);

                      

            // Shadow pass: black text at offset (171, 201), one pixel to the right of the white
            // text drawn next.
            spriteBatch.DrawString(spriteFont, this.expectedAccompliceText, HelpScreen.Position + new Vector2(170, 200) + Vector2.One, Color.Black);

            spriteBatch.DrawString(spriteFont, this.expectedAccompliceText, HelpScreen.Position + new Vector2(170, 201), Color.White);
           

            // The batch is ended before the fade, because the fade draws over the whole back
            // buffer on its own.
            spriteBatch.End();
            
            // If the screen is in the process of transitioning on or off, fade it out.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);


        }

        #region 2 Player Protocol for Accomlishing each Stage

        /// <summary>
        /// Maps the leader's StageLevel to a two-player stage screen. Values outside 4 to 9 load
        /// nothing, so this screen stays up. Stages 5 and 7 use the same screens as the
        /// single-player path.
        /// </summary>
        void resumeTwoPlayerMission()
        {
            switch (ScreenManager.LeaderMissionStats.StageLevel)
            {
                case 4:
                    LoadingScreen.Load(ScreenManager, false, new TwoPlayer_GP2());
                    break;
                case 5:
                    LoadingScreen.Load(ScreenManager, false, new TraderJose());
                    break;
                case 6:
                    LoadingScreen.Load(ScreenManager, false, new TwoPlayer_GroundBattle());
                    break;
                case 7:
                    LoadingScreen.Load(ScreenManager, false, new TraderJoseEB());
                    break;
                case 8:
                    LoadingScreen.Load(ScreenManager, false, new TwoPlayer_EngageTheBoss());
                    break;
                case 9:
                    LoadingScreen.Load(ScreenManager, false, new TwoPlayer_CarChase());
                    break;
                
            }
        }

        /// <summary>
        /// Single-player counterpart of the mapping above, using the same stage numbers. Levels
        /// outside 4 to 9 likewise leave this screen in place.
        /// </summary>
        void resumeSinglePlayerMission()
        {
            switch (ScreenManager.LeaderMissionStats.StageLevel)
            {
                case 4:
                    LoadingScreen.Load(ScreenManager, false, new GameplayScreen_FinalAmbush());
                    break;
                case 5:
                    LoadingScreen.Load(ScreenManager, false, new TraderJose());
                    break;
                case 6:
                    LoadingScreen.Load(ScreenManager, false, new GroundBattle());
                    break;
                case 7:
                    LoadingScreen.Load(ScreenManager, false, new TraderJoseEB());
                    break;
                case 8:
                    LoadingScreen.Load(ScreenManager, false, new EngageTheBoss());
                    break;
                case 9:
                    LoadingScreen.Load(ScreenManager, false, new CarChase());
                    break;

            }
        }
        #endregion

    }
}
