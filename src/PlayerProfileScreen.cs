#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using GameStateManagement;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The player profile screen is a tabbed display of the leader's and, when enrolled, the
    /// subordinate's mission stats.
    /// </summary>
    class PlayerProfileScreen : GameScreen
    {
        #region Fields

        const float CameraDefaultArc = 30f;
        const float CameraDefaultRotation = 0f;
        const float CameraDefaultDistance = 6f;

        // Bone the gun is attached to.
        const int GunBoneIndex = 49;

        Model machineGun;
        
        Viewport vp;

        // Rectangles to conveniently snag the stars out of the texture map.
        Rectangle rectGrayedStar = new Rectangle(0, 0, 75, 72);
        Rectangle rectGoldenStar = new Rectangle(76, 0, 75, 72);

        // Sprites to draw on the screen:
        //  A small image of the displayed player's gamer thumbnail
        //  Controller button legend
        //  Bitmap used to show that the second player has not been enrolled
        //  The leader and subordinate profile tabs
        //  The profile stars
        Sprite GamerThumbnail;
        Sprite ControllerButtonsPP;
        Sprite SubordinateGrayOut;
        Sprite LeaderProfileTab;
        Sprite SubordinateProfileTab;
        Sprite ProfileStars;

        // Content and objects needed to draw it.
        ContentManager content;
        SpriteBatch spriteBatch;

        // The gamer profile holds the pp thumbnail.
        GamerProfile gmProfile;

        // There's a snazzy arial font that we'll use to display the agent's
        // current mission stats.
        SpriteFont spriteFont;

        // Ye olde agent profile holds mission stats.
        ScreenManager.PlayerProfile agentProfile;

        // Some call this bad, but the splash screen gives the user some
        // viewing time.
        bool timeToMoveOn = false;
        int entryTime = 0;
        int elapsedSeconds = 0;
        int holdMe = 1;

        // Highlight the player currently displayed.
        int highlightedTab = 0;

        bool subordinateProfileRetrieved = false;

        // Player profile thumbnails.
        Texture2D leaderThumbnail;
        Texture2D subordinateThumbnail;

        // Text used to brag about successful missions.
        string bragMessage = string.Empty;

        // Figure out if the profile screen was called from the pause menu.
        bool calledFromPauseMenu = false;

        bool bragIssueWithoutLiveAccount = false;
        bool accompliceEnrollIssueUsingPrimaryController = false;
        bool twoPlayerIssueInTrialMode = false;

        // Incase user is called to sign in a second player while on the
        // compendium screen.
        bool awaitingAccompliceSignIn = false;
        PlayerIndex awaitingAccompliceSignInIndex;

        // Character interpolation stuff
        AvatarDescription avatarDescription2;
        AvatarRenderer avatarRenderer2;
        AvatarAnimation waveAnimation2;
        AvatarExpression customExpression;

        // World Space Transforms
        Matrix world;
        Matrix view;
        Matrix projection;

        List<Matrix> finalBoneTransforms2 = new List<Matrix>(AvatarRenderer.BoneCount);

        AvatarDescription avatarDescription1;
        AvatarRenderer avatarRenderer1;
        AvatarAnimation waveAnimation1;

        List<Matrix> finalBoneTransforms1 = new List<Matrix>(AvatarRenderer.BoneCount);

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerProfileScreen(bool calledFromPause)
        {
            calledFromPauseMenu = calledFromPause;

            TransitionOnTime = TimeSpan.FromSeconds(0.1);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);
 
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the mission list screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Scan all controllers for button press.
            for (PlayerIndex i = PlayerIndex.One;
                                i <= PlayerIndex.Four; i++)
            {
                // Nothing below responds until Update has set timeToMoveOn, so every button is
                // ignored during the hold period.
                if (timeToMoveOn)
                {
                    SignedInGamer gamer;

                    GamePadState testStartState = GamePad.GetState(i);

                    // A on any of the four controllers leaves the screen. A pending abort is
                    // booked as an aborted mission before leaving, so it is counted exactly once.
                    if (testStartState.IsButtonDown(Buttons.A))
                    {
                        // If there is a pending abort - clean it up.
                        if (ScreenManager.IsThereAPendingAbort)
                        {
                            ScreenManager.UpdateProfile(
                                ScreenManager.MissionStatus.MissionAborted);
                            ScreenManager.IsThereAPendingAbort = false;
                        }

                        // Presence is reset for every signed in gamer, not just the active
                        // controllers, to match whether a subordinate is enrolled.
                        if (ScreenManager.Is2PlayerGame)
                        {
                            // Make sure all signed in gamers are set back to presence join.
                            foreach (SignedInGamer GamerEntry in
                            Gamer.SignedInGamers)
                            {
                                GamerEntry.Presence.PresenceMode =
                                GamerPresenceMode.Multiplayer;
                            }
                        }
                        else
                        {
                            // Make sure all signed in gamers are set back to presence join.
                            foreach (SignedInGamer GamerEntry in
                            Gamer.SignedInGamers)
                            {
                                GamerEntry.Presence.PresenceMode =
                                GamerPresenceMode.SinglePlayer;
                            }
                        }

                        ExitScreen();

                        return;

                    }

                    GamePadState testXState = GamePad.GetState(i);

                    // Enrolling a subordinate is only offered from a fresh single player entry. It
                    // is not offered from the pause menu, in a resumed game, or once two players
                    // are already enrolled.
                    if (testXState.Buttons.X == ButtonState.Pressed &&
                        !ScreenManager.Is2PlayerGame && 
                        !calledFromPauseMenu &&
                        !ScreenManager.IsAResumedGame)
                    {

                        // Cannot use two player mode in trial mode.
                        if (!Guide.IsTrialMode)
                        {
                            // Try to sign in a second player if they have
                            // not been enrolled on the player profile.
                            // The only way to avoid an exception is to check
                            // for an active controller.
                            if (ScreenManager.ActiveControllers[0] != i)
                            {
                                // Player two must be signed in for enrollment.
                                if (Gamer.SignedInGamers[i] == null)
                                {
                                    // The sign-in finishes asynchronously in the Guide. Update
                                    // polls this index and completes the enrollment once a gamer
                                    // appears on it.
                                    awaitingAccompliceSignIn = true;
                                    awaitingAccompliceSignInIndex = i;

                                    // Don't show if appearing.
                                    if (Guide.IsVisible == false)
                                    {
                                        Guide.ShowSignIn(1, false);
                                    }

                                    return;
                                }

                                // Show only if not already enrolled.
                                ScreenManager.Is2PlayerGame = true;
                                // Tab 1 is selected before switchProfile because switchProfile
                                // reads highlightedTab to decide which profile to load.
                                ScreenManager.ActiveControllers[1] = i;
                                highlightedTab = 1;
                                switchProfile();                                   
                            }
                            else
                            {
                                // This flag lets the B button below close the popup instead of
                                // leaving the screen.
                                accompliceEnrollIssueUsingPrimaryController =
                                    true;
                                ScreenManager.PopUpInformation("Press X on " +
                                    "the other controller to enroll your " +
                                    "subordinate.");
                            }
                            
                        }
                        else
                        {
                            twoPlayerIssueInTrialMode = true;
                            
                            ScreenManager.PopUpInformation("Sorry, two player " +
                                "mode not enabled in the trial version of the game.");

                            // Only one popup flag is meant to be set at a time. Each branch clears
                            // the other flag it knows of.
                            bragIssueWithoutLiveAccount = false;
                        }

                        return;
                    }

                    GamePadState testYState = GamePad.GetState(i);
                    if (testYState.Buttons.Y == ButtonState.Pressed)
                    {
                        // Brag
                        gamer = Gamer.SignedInGamers[i];
                        
                        if (gamer != null)
                        {
                            if (gamer.IsSignedInToLive)
                            {
                                // The brag message is composed for the gamer on the pressing
                                // controller, but its text always reflects the leader profile
                                // built in LoadContent.
                                Guide.ShowComposeMessage(i, bragMessage, null);
                            }
                            else
                            {
                                bragIssueWithoutLiveAccount = true;
                                ScreenManager.PopUpInformation("Oops! Only " +
                                    "a signed in live profile can brag.");
                                twoPlayerIssueInTrialMode = false;
                            }
                        }
                        else
                        {
                            bragIssueWithoutLiveAccount = true;
                            ScreenManager.PopUpInformation("Oops! Only " +
                                "a signed in live profile can brag.");
                        }

                        return;
                    }

                    GamePadState testStartEarnedMedalsState = GamePad.GetState(i);
                    if (testStartEarnedMedalsState.Buttons.Start ==
                        ButtonState.Pressed)
                    {
                        // The medals screen receives whichever profile is displayed, leader or
                        // subordinate.
                        ScreenManager.AddScreen(new EarnedMedals(
                            agentProfile));
                        return;
                    }
                    GamePadState testBState = GamePad.GetState(i);
                    if (testBState.Buttons.Back == ButtonState.Pressed)
                    {
                        // From the pause menu, Back does nothing; B is the way out there, so the
                        // game in progress is not dropped.
                        if (calledFromPauseMenu == false)
                        {
                            LoadingScreen.Load(ScreenManager, false,
                                    new MainMenu()); // Ye olde main menu.
                        }
                        return;
                    }

                    // Switch to the subordinate - DPad right
                    GamePadState buttonState = GamePad.GetState(i);
                    // Switching tabs needs an enrolled subordinate. Each press is accepted only
                    // from the opposite tab, so a held D-pad cannot flip back and forth.
                    if (buttonState.IsButtonDown(Buttons.DPadRight) &&
                        ScreenManager.Is2PlayerGame &&
                        highlightedTab.Equals(0))
                    {
                        // Block the switch if in trial mode.
                        if (Guide.IsTrialMode)
                        {
                            return;
                        }

                        highlightedTab = 1;
                        switchProfile();
                        return;
                    }

                    // Switch to the leader - DPad left
                    buttonState = GamePad.GetState(i);
                    if (buttonState.IsButtonDown(Buttons.DPadLeft) &&
                        this.ScreenManager.Is2PlayerGame &&
                        highlightedTab.Equals(1))
                    {
                        // Block the switch if in trial mode.
                        if (Guide.IsTrialMode)
                        {
                            return;
                        }

                        highlightedTab = 0;
                        switchProfile();
                        return;
                    }

                    // Close an open popup with the B button, otherwise leave when called from the pause menu.
                    if (GamePad.GetState(i).IsButtonDown(Buttons.B) &&
                        (twoPlayerIssueInTrialMode == true ||
                        bragIssueWithoutLiveAccount == true ||
                        accompliceEnrollIssueUsingPrimaryController))
                    {
                        // Reset to keep screen functional.
                        twoPlayerIssueInTrialMode = false;
                        bragIssueWithoutLiveAccount = false;
                        accompliceEnrollIssueUsingPrimaryController = false;

                        ScreenManager.ClosePopUp();
                        return;
                    }
                    else if (GamePad.GetState(i).IsButtonDown(Buttons.B))
                    {
                        // Outside the pause menu, B does nothing once no popup is open.
                        if (calledFromPauseMenu == true)
                        {
                            ExitScreen();
                        }
                        return;
                    } 
                }
            }
        }


        #endregion

        #region Load / Unload Content

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // The ContentManager is created only once, so a second LoadContent reuses it and
            // UnloadContent releases everything loaded through it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services,
                    "Content");

            spriteBatch = ScreenManager.SpriteBatch;

            // Hey it ain't dat bad of a look.
            spriteFont = content.Load<SpriteFont>("Arial");

            vp = ScreenManager.GraphicsDevice.Viewport;

            // Gun Please.
            machineGun = content.Load<Model>("Gun");

            // Setup our sprites.
            LeaderProfileTab = new Sprite();
            LeaderProfileTab.Scale = 1.0f;
            LeaderProfileTab.LoadContent(content, "LeaderProfileTab");
            // Integer division centres the tab in the viewport. For example, a 1280x720 viewport
            // and a 1000x600 texture place it at (140, 60).
            LeaderProfileTab.Position = new Vector2(
              (vp.Width - LeaderProfileTab.mSpriteTexture.Width) / 2,
              (vp.Height - LeaderProfileTab.mSpriteTexture.Height) / 2);

            SubordinateProfileTab = new Sprite();
            SubordinateProfileTab.Scale = 1.0f;
            SubordinateProfileTab.LoadContent(content, "SubordinateProfileTab");
            SubordinateProfileTab.Position = new Vector2(
              (vp.Width - SubordinateProfileTab.mSpriteTexture.Width) / 2,
              (vp.Height - SubordinateProfileTab.mSpriteTexture.Height) / 2);

            GamerThumbnail = new Sprite();
            GamerThumbnail.Scale = 1.0f;
            // The thumbnail is laid out against the leader tab, and the subordinate tab is centred
            // the same way, so both tabs share this position.
            GamerThumbnail.Position = new Vector2(LeaderProfileTab.Position.X +
              80.0f, LeaderProfileTab.Position.Y + 92.0f);

            // With no leader signed in, the thumbnail texture stays null; Update then returns to
            // the main menu before Draw would use it.
            if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]]
                != null)
            {
                gmProfile = Gamer.SignedInGamers[
                    ScreenManager.ActiveControllers[0]].GetProfile();
                leaderThumbnail = gmProfile.GamerPicture;
                GamerThumbnail.mSpriteTexture = leaderThumbnail;
            }

            ProfileStars = new Sprite();
            ProfileStars.Scale = 1.0f;
            ProfileStars.LoadContent(content, "ProfileStars");

            // Load 'da control buttons
            ControllerButtonsPP = new Sprite();
            ControllerButtonsPP.Scale = 1.0f;
            ControllerButtonsPP.LoadContent(content, "ControllerButtonsPlayerProfile");

            SubordinateGrayOut = new Sprite();
            SubordinateGrayOut.Scale = 1.0f;
            SubordinateGrayOut.LoadContent(content, "SubordinateGrayOut");

            // Initialize the leader's stats.
            agentProfile = ScreenManager.LeaderProfile;

            // Do bonus creds on earliest mission if received.
            if (ScreenManager.LeaderProfile.Medal51_WellTrained)
            {
                ScreenManager.MissionGrant = 5000;
            }

            // Our success is our own
            bragMessage = string.Format("My agent's profile on Kapture: " +
                "{0} successful missions, {1} medals and {2} stars. You " +
                "think you can beat this? Then get Kapture from the Indie " +
                "games channel and pass me your agent profile.",
                agentProfile.SuccessfulMissions,
                agentProfile.NumberOfMedals,
                agentProfile.NumberOfStars);

            ///////////////////// DUPED WORK INTERPOLATION
            waveAnimation2 = new AvatarAnimation(AvatarAnimationPreset.Stand5);

            // Initialize matrices.
            int index;
            // The bone list needs BoneCount entries before BonesToWorldSpace can assign into it by
            // index.
            for (index = 0; index < AvatarRenderer.BoneCount; index++)
            {
                finalBoneTransforms2.Add(Matrix.Identity);
            }

            // The avatar is translated first, then turned to face the camera, then tilted 30
            // degrees. The same world matrix is given to both renderers and is the root parent for
            // the bones.
            world = Matrix.CreateTranslation(new Vector3(-1, -0.5f, 0)) *
                    Matrix.CreateRotationY(MathHelper.Pi) *
                    Matrix.CreateRotationX(MathHelper.ToRadians(-30));

 
            // Set up the projection to fit two avatars side-by-side comfortably.
            projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.PiOver4,
                vp.AspectRatio,
                0.01f, 200.0f);

            // Create a view matrix orbiting around the avatars.
            Matrix zoom = Matrix.CreateLookAt(new Vector3(0, 0, CameraDefaultDistance),
                                         new Vector3(0, 1, 0),
                                         Vector3.Up);

            // The camera sits 6 units out, looking at a point 1 unit up. The view is then rotated
            // 0 degrees around Y and 30 degrees around X.
            view = Matrix.CreateRotationY(MathHelper.ToRadians(CameraDefaultRotation)) *
                Matrix.CreateRotationX(MathHelper.ToRadians(CameraDefaultArc)) * zoom;

            ////////////////////// FIRST WORK INTERPOLATION

            // Start an idle animation.
            waveAnimation1 = new AvatarAnimation(AvatarAnimationPreset.Stand5);

            // Initialize matrices.
            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
            {
                finalBoneTransforms1.Add(Matrix.Identity);
            }

        }

        /// <summary>
        /// This is called every Update until a renderer exists. An invalid avatar description
        /// leaves the renderer null, so loading is retried on later frames.
        /// </summary>
        private void TryToLoadPlayer2Avatar()
        {
            // Is subordinate enrolled and signed in.
            if (Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[1]] != null)
            {
                avatarDescription2 =
                    Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[1]].
                        Avatar;

                // customExpression is set only here. The leader avatar is drawn with it too, so
                // the leader gets whatever value it holds when that draw happens.
                if (avatarDescription2.IsValid)
                {
                    avatarRenderer2 = new AvatarRenderer(avatarDescription2);
                    avatarRenderer2.World = world;
                    avatarRenderer2.View = view;
                    avatarRenderer2.Projection = projection;

                    // Setup my fight face.
                    customExpression = new AvatarExpression();

                    customExpression.LeftEye = AvatarEye.Neutral;
                    customExpression.RightEye = AvatarEye.Neutral;
                }
            }
        }

        /// <summary>
        /// The leader version of the same retry loop. It sets no expression.
        /// </summary>
        private void TryToLoadPlayer1Avatar()
        {
            // Is leader signed in.
            if (Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[0]] != null)
            {
                avatarDescription1 =
                    Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[0]].Avatar;

                if (avatarDescription1.IsValid)
                {
                    avatarRenderer1 = new AvatarRenderer(avatarDescription1);
                    avatarRenderer1.World = world;
                    avatarRenderer1.View = view;
                    avatarRenderer1.Projection = projection;
                }
            }
        }

        void ConfirmMessageAccepted(object sender, EventArgs e)
        {
            ExitScreen();
        }

        /// <summary>
        /// Unload graphics content for the screen.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the state of the screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                               bool coveredByOtherScreen)
        {

            // Passes false for coveredByOtherScreen so the screen keeps its transition state and
            // stays active even when a popup or the medals screen sits on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);

            // TotalGameTime is whole seconds here, so a screen entered during the first second of
            // play records 0 and keeps re-capturing the entry time until a second has passed.
            if (entryTime.Equals(0))
            {
                entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
            }

            elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

            // With holdMe at 1 and integer seconds, input unlocks once the truncated clock is at
            // least two seconds past entry, e.g. entry 10, unlocked at 12. This keeps a button
            // still held from the previous screen from firing here.
            if (elapsedSeconds - entryTime > holdMe)
            {
                // Fire it up.
                timeToMoveOn = true;
            }

            // If the gamer on the displayed tab signs out, for example through the Guide while
            // paused, the screen falls back to the main menu.
            if (highlightedTab.Equals(0))
            {
                // Failsafe for crappy pause menu interaction.
                if (Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[0]] == null)
                {
                    LoadingScreen.Load(ScreenManager, false,
                                new MainMenu()); // Ye olde mainmenu
                    return;
                }
            }
            else
            {
                // Failsafe at most leisure!
                if (Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[1]] == null)
                {
                    LoadingScreen.Load(ScreenManager, false,
                                new MainMenu()); // Ye olde back to main menu - ASAP
                    return;
                }
            }

            // Completes an enrollment started by the X button once the Guide sign-in has produced
            // a gamer on that controller.
            if (awaitingAccompliceSignIn == true)
            {
                // Did the user sign in the subordinate?
                if (Gamer.SignedInGamers[awaitingAccompliceSignInIndex] != null)
                {
                    // Show only if not already enrolled.
                    ScreenManager.Is2PlayerGame = true;
                    ScreenManager.ActiveControllers[1] = awaitingAccompliceSignInIndex;
                    highlightedTab = 1;
                    switchProfile();
                    awaitingAccompliceSignIn = false;
                }
            }

            // Only the displayed tab's avatar is loaded and animated. The hidden one keeps its
            // last pose and bone transforms.
            if (highlightedTab.Equals(1))
            {
                if (avatarRenderer2 == null)
                {
                    TryToLoadPlayer2Avatar();
                }
                else
                {
                    // AvatarRenderer loads asynchronously, so bones are computed only after
                    // IsLoaded. Before that, finalBoneTransforms still holds identity matrices.
                    if (avatarRenderer2.IsLoaded)
                    {
                        waveAnimation2.Update(gameTime.ElapsedGameTime, true);

                        BonesToWorldSpace(avatarRenderer2, waveAnimation2,
                            finalBoneTransforms2);
                    }
                }
            }
            else
            {
                if (avatarRenderer1 == null)
                {
                    TryToLoadPlayer1Avatar();
                }
                else
                {
                    if (avatarRenderer1.IsLoaded)
                    {
                        waveAnimation1.Update(gameTime.ElapsedGameTime, true);

                        BonesToWorldSpace(avatarRenderer1, waveAnimation1,
                            finalBoneTransforms1);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the game screen draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // Strings to display the leader's stats.
            spriteBatch.Begin();

            string NumberMissions = agentProfile.TotalMissions.ToString();
            string NumberSuccessfulMissions =
                agentProfile.SuccessfulMissions.ToString();
            string NumberCompletedMissions =
                agentProfile.CompletedMissions.ToString();
            string NumberFailedMissions;

            // While an abort is pending, the display shows the abort as one more mission and one
            // more failure before it is saved. For example, 7 missions and 2 failures are shown as
            // 8 and 3.
            if (ScreenManager.IsThereAPendingAbort)
            {
                NumberMissions = (agentProfile.TotalMissions + 1).ToString();
                NumberFailedMissions =
                    (agentProfile.FailedMissions + 1).ToString();
            }
            else
                NumberFailedMissions = agentProfile.FailedMissions.ToString();

            string NumberMedalTally = string.Empty + "Missions undertaken: ";

            string NumberMedalsCollectionString =
                (NumberMedalTally + NumberMissions + "\n" +
                "Successful missions: " +
                NumberSuccessfulMissions +
                "\n" +
                "Completed missions: " +
                NumberCompletedMissions +
                "\n" +
                "Failed Missions: " +
                NumberFailedMissions +
                "\n" +
                "Medal Tally: " +
                agentProfile.NumberOfMedals + " of 20");

            if (highlightedTab.Equals(0))
            {
                LeaderProfileTab.Draw(spriteBatch);
                if (Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[0]] != null)
                {
                    spriteBatch.DrawString(spriteFont,
                        Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[0]].Gamertag,
                        LeaderProfileTab.Position + new Vector2(265.0f, 100.0f), Color.LightGray);
                    spriteBatch.Draw(GamerThumbnail.mSpriteTexture, GamerThumbnail.Position,
                        null, Color.White, 0.0f, Vector2.Zero, 1.6f, SpriteEffects.None, 0.0f);
                }
            }
            else
            {
                SubordinateProfileTab.Draw(spriteBatch);
                if (Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[1]] != null)
                {
                    // The subordinate gamertag is placed relative to the leader tab, which is
                    // valid because both tabs are centred at the same spot.
                    spriteBatch.DrawString(spriteFont,
                        Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[1]].Gamertag,
                        LeaderProfileTab.Position + new Vector2(265.0f, 100.0f), Color.LightGray);
                    spriteBatch.Draw(GamerThumbnail.mSpriteTexture, GamerThumbnail.Position,
                        null, Color.White, 0.0f, Vector2.Zero, 1.6f, SpriteEffects.None, 0.0f);
                }
            }

            // Now show a star for each camera they got right.

            int starCount;
            // Golden stars come first, each 75 pixels to the right of the last, starting 245
            // pixels into the tab. The gray loop then pads the row to 5. With more than 5 stars,
            // none are gray and the row runs past 5.
            for (starCount = 0;
                starCount < agentProfile.NumberOfStars;
                starCount++)
            {
                // Here's a star for ya!
                spriteBatch.Draw(ProfileStars.mSpriteTexture,
                    LeaderProfileTab.Position + new Vector2((245 + (starCount * 75)),
                    155.0f), rectGoldenStar, Color.White, 0.0f, Vector2.Zero, 1.0f,
                    SpriteEffects.None, 0.0f);
            }

            for ( ; starCount < 5; starCount++)
            {
                // Here's a star for ya!
                spriteBatch.Draw(ProfileStars.mSpriteTexture,
                    LeaderProfileTab.Position + new Vector2((245 + (starCount * 75)),
                    155.0f), rectGrayedStar, Color.White, 0.0f, Vector2.Zero, 1.0f,
                    SpriteEffects.None, 0.0f);
            }

            // Textualize stats
            spriteBatch.DrawString(spriteFont,
                NumberMedalsCollectionString,
                LeaderProfileTab.Position + new Vector2(100.0f, 245.0f),
                Color.LightGray);

            // Draw control buttons
            if (ScreenManager.Is2PlayerGame)
            {
                // The legend is one sheet holding 45 pixel high strips at y 0, 46 and 91, with a
                // different button set per mode. Strip 0 is used both in pause menus.
                if (calledFromPauseMenu)
                {
                    // Small buttons just view medals
                    spriteBatch.Draw(ControllerButtonsPP.mSpriteTexture,
                        new Vector2(
                         LeaderProfileTab.Position.X + 50.0f,
                        vp.TitleSafeArea.Bottom - 65),
                        new Rectangle(0, 0, 714, 45),
                     Color.White);
                }
                else
                {
                    spriteBatch.Draw(ControllerButtonsPP.mSpriteTexture,
                        new Vector2(
                         LeaderProfileTab.Position.X + 50.0f,
                        vp.TitleSafeArea.Bottom - 65),
                        new Rectangle(0, 46, 714, 45),
                     Color.White);
                }
                
            }
            else
            {
                if (calledFromPauseMenu == false)
                {
                    spriteBatch.Draw(ControllerButtonsPP.mSpriteTexture,
                        new Vector2(
                         LeaderProfileTab.Position.X + 50.0f,
                        vp.TitleSafeArea.Bottom - 65),
                        new Rectangle(0, 91, 714, 45),
                     Color.White);
                }
                else
                {
                    spriteBatch.Draw(ControllerButtonsPP.mSpriteTexture,
                        new Vector2(
                         LeaderProfileTab.Position.X + 50.0f,
                        vp.TitleSafeArea.Bottom - 65),
                        new Rectangle(0, 0, 714, 45),
                     Color.White);
                }
                

                // If called from the pause menu or resumed, gray out the subordinate watermark.
                if (calledFromPauseMenu || ScreenManager.IsAResumedGame)
                {
                    spriteBatch.Draw(SubordinateGrayOut.mSpriteTexture,
                        new Vector2(
                         LeaderProfileTab.Position.X + 50.0f,
                        vp.TitleSafeArea.Bottom - 60),
                     Color.White);
                }
            }

            spriteBatch.End();


            // Avatars are drawn after spriteBatch.End, so the sprite batch render state does not
            // apply to the 3D draw.
            if (highlightedTab.Equals(1))
            {
                if (avatarRenderer2 != null)
                {
                    avatarRenderer2.Draw(waveAnimation2.BoneTransforms,
                        customExpression);

                    // We have to have the second player's avatar loaded to
                    // draw a gun, as the hand offset is dependent on the
                    // character wielding it.
                    if (avatarRenderer2.IsLoaded)
                    {
                        DrawGun(1);
                    }
                }
            }
            else if (highlightedTab.Equals(0))
            {
                if (avatarRenderer1 != null)
                {
                    avatarRenderer1.Draw(waveAnimation1.BoneTransforms,
                        customExpression);

                    // We have to have the first player's avatar loaded to
                    // draw a gun, as the hand offset is dependent on the
                    // character wielding it.
                    if (avatarRenderer1.IsLoaded)
                    {
                        DrawGun(0);
                    }
                }
            }
        }

        private void DrawGun(int agent)
        {
            // Scales the gun model down, flips it 180 degrees around Z and nudges it into the
            // hand. The whole transform is then applied after bone 49's world transform.
            Matrix move = Matrix.CreateScale(0.0055f) *
                     Matrix.CreateRotationZ(MathHelper.ToRadians(180.0f)) *
                     Matrix.CreateTranslation(-0.02f, 0.04f, 0.0f);

            foreach (ModelMesh mesh in machineGun.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    if (agent.Equals(0))
                    {
                        // Depends on finalBoneTransforms having been filled by BonesToWorldSpace;
                        // before that it is identity and the gun sits at the origin.
                        effect.World = move * finalBoneTransforms1[GunBoneIndex];
                    }
                    else
                    {
                        effect.World = move * finalBoneTransforms2[GunBoneIndex];
                    }

                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Helper takes bone transforms in bone space, and turns them into a
        /// final matrix that can be used to skin character mesh vertices.
        /// </summary>
        static void BonesToWorldSpace(AvatarRenderer renderer,
                                        AvatarAnimation animation,
                                        List<Matrix> boneToUpdate)
        {
            // Assumes each parent bone index is lower than its child's, so the parent's absolute
            // matrix is already computed when the child is reached.
            IList<Matrix> bindPose = renderer.BindPose;
            IList<Matrix> boneTransforms = animation.BoneTransforms;
            IList<int> parentBones = renderer.ParentBones;

            // Convert from bone space directly to absolute space.
            for (int bone = 0; bone < AvatarRenderer.BoneCount; bone++)
            {
                // A parent index of -1 marks the root, which takes the renderer's World. This
                // carries the avatar placement into every bone.
                Matrix parentTransform = parentBones[bone] != -1 ?
                                         boneToUpdate[parentBones[bone]] :
                                         renderer.World;

                // Multiplies the animated local transform by the bind pose, then by the parent's
                // absolute matrix, giving bone to world space.
                boneToUpdate[bone] = Matrix.Multiply(Matrix.Multiply(
                                            boneTransforms[bone],
                                            bindPose[bone]), parentTransform);
            }
        }

        private void switchProfile()
        {
            if (highlightedTab.Equals(0))
            {
                GamerThumbnail.mSpriteTexture = leaderThumbnail;
                agentProfile = ScreenManager.LeaderProfile;
            }
            else if (highlightedTab.Equals(1))
            {
                // The subordinate's profile is read from storage only once per screen. Later
                // switches reuse ScreenManager.SubordinateProfile and the cached thumbnail.
                if (subordinateProfileRetrieved == false)
                {
                    ScreenManager.SubordinateProfile =
                         RetrievePlayerProfile(ScreenManager.StorageDisk,
                            ScreenManager.ActiveControllers[1]);

                    subordinateProfileRetrieved = true;

                    // Need to grab the subordinate's gamer name for the profile.
                    gmProfile = Gamer.SignedInGamers[
                        ScreenManager.ActiveControllers[1]].GetProfile();
                    subordinateThumbnail = gmProfile.GamerPicture;
                    ScreenManager.LeaderMissionStats.SubordinateName =
                        Gamer.SignedInGamers[
                        ScreenManager.ActiveControllers[1]].Gamertag;
                }

                GamerThumbnail.mSpriteTexture = subordinateThumbnail;
                agentProfile = ScreenManager.SubordinateProfile;
            }
        }

        /// <summary>
        /// Returns a freshly constructed default profile when there is no device, no container
        /// access, no file, or a read or parse error. The caller never receives null.
        /// </summary>
        public ScreenManager.PlayerProfile RetrievePlayerProfile(
            StorageDevice device, PlayerIndex currentController)
        {
            ScreenManager.PlayerProfile lastProfile =
                new ScreenManager.PlayerProfile();

            try
            {
                if (device == null || !device.IsConnected)
                {
                    return lastProfile;
                }
                using (StorageContainer container =
                                    device.OpenContainer("Kapture"))
                {
                    try
                    {
                        // Verify the container path exists.
                        string filePath =
                            Path.Combine(container.Path,
                                    Gamer.SignedInGamers[currentController].Gamertag +
                                "_Profile.sav");

                        // Verify the file actually exists.
                        if (!File.Exists(filePath)) return lastProfile;

                        // Load the contents of the file.
                        using (FileStream fileStream =
                                    File.Open(filePath, FileMode.Open, FileAccess.Read))
                        {
                            // Unpackage the profile from an XML file.
                            XmlSerializer Serializer = new XmlSerializer(
                                    typeof(ScreenManager.PlayerProfile));
                            // A partly read or malformed file throws here and is caught below,
                            // leaving lastProfile at its default.
                            lastProfile = (ScreenManager.PlayerProfile)
                                    Serializer.Deserialize(fileStream);
                            fileStream.Close();
                        }
                    }
                    // Non-human readable explanation.
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // We have no profile to present. I am sure that the profile ui can
            // figure out a way to deal. ;-'
            return lastProfile;
        }

        

        #endregion
    }
}
