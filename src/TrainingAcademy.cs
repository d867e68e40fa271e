/*
 * Assignment sheet for the training academy, tracking one trainee's progress through five
 * assignments stored in ScreenManager.AgentTrainingStage. Update derives
 * ScreenManager.MissionGrant from that stage on each active frame. Draw renders the sheet with one
 * tick per completed assignment, button prompts that depend on the stage, and the grant total once
 * every assignment is done. HandleInput turns a Y press into selectAssignment, which requires a
 * signed-in gamer, resets progress when a different gamertag plays, and pushes the screen for the
 * next unfinished assignment. B, or selecting after finishing, goes to MainMenu through
 * LoadingScreen. All drawing positions are offsets from the centred sheet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
namespace GameStateManagement
{
    public class TrainingAcademy : GameScreen
    {

        #region Fields

        Sprite ControllerButtons;
        Sprite ControllerButtons2;
        Sprite AssignmentCompletedTick;

        SpriteBatch spriteBatch;

        Sprite AssignmentsBlock;

        KeyboardState newKeyBoardState;
        KeyboardState previousKeyboardState;

        PlayerIndex activeController;
        GamePadState player1GamePadState;
        GamePadState player1PreviousGamePadState;

        ContentManager content;
        SpriteFont spriteFont;
        Viewport vp;

        /// <summary>
        /// Tilt in degrees, converted to radians for drawing; every prompt and the grant text use
        /// the same angle.
        /// </summary>
        float ClipboardAngle = 2;

        /// <summary>
        /// Offsets within the sheet texture. LoadContent adds the sheet's screen position, after
        /// which Draw uses these values as screen coordinates.
        /// </summary>
        Vector2 TickPositionFiringMissiles = new Vector2(594, 234);
        Vector2 TickPositionSharpShooter = new Vector2(583, 276);
        Vector2 TickPositionGrenadeTraining = new Vector2(612, 320);
        Vector2 TickPositionActiveWarfare = new Vector2(593, 370);
        Vector2 TickPositionCarDriving = new Vector2(551, 420);

        #endregion

        #region Initialization

        public TrainingAcademy()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                GamePadState state = GamePad.GetState(i);
                // The keyboard test reads newKeyBoardState from the last Update and does not
                // depend on i, so a held Y key selects on the first pass with pad One.
                if (state.Buttons.Y == ButtonState.Pressed || newKeyBoardState.IsKeyDown(Keys.Y))
                {
                    // After the last assignment, Y is ignored and only B leaves; Draw likewise
                    // shows no Y prompt at that stage.
                    if (ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.CarDriving))
                        continue;
                    activeController = i;
                    // The pad that pressed Y becomes ActiveControllers[0], which selectAssignment
                    // then uses to find the signed-in gamer.
                    this.ScreenManager.ActiveControllers[0] = activeController;
                    selectAssignment();
                    return;
                }
                // B works on any pad, but not from the keyboard.
                if (GamePad.GetState(i).Buttons.B == ButtonState.Pressed)
                {
                    moveToMenuScreen();
                    return;
                }
            }

        }

        #endregion

        #region Load And Unload Content

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            vp = ScreenManager.GraphicsDevice.Viewport;

            AssignmentsBlock = new Sprite();
            AssignmentsBlock.Scale = 1;
            AssignmentsBlock.LoadContent(content, "AssignmentSheet");
            // Centres the sheet with integer division; for example, a viewport 720 tall and a
            // texture 600 tall give Y = 360 - 300 = 60.
            AssignmentsBlock.Position = new Vector2(vp.Width / 2 - AssignmentsBlock.mSpriteTexture.Width / 2, vp.Height / 2 - AssignmentsBlock.mSpriteTexture.Height / 2);





            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1;
            ControllerButtons.LoadContent(content, "ControllerButtonsTrainingAcademy");
            ControllerButtons2 = new Sprite();
            ControllerButtons2.Scale = 1;
            ControllerButtons2.LoadContent(content, "ControllerButtons4");
            AssignmentCompletedTick = new Sprite();
            AssignmentCompletedTick.Scale = 1;
            AssignmentCompletedTick.LoadContent(content, "AssignmentCompleted");


            // Moves each offset into screen space; for example, offset (594, 234) with the sheet
            // at (340, 60) becomes (934, 294).
            TickPositionFiringMissiles += AssignmentsBlock.Position;
            TickPositionSharpShooter += AssignmentsBlock.Position;
            TickPositionGrenadeTraining += AssignmentsBlock.Position;
            TickPositionActiveWarfare += AssignmentsBlock.Position;
            TickPositionCarDriving += AssignmentsBlock.Position;

            spriteBatch = ScreenManager.SpriteBatch;
            spriteFont = content.Load<SpriteFont>("Arial");

            AudioManager.PlayMusic(ScreenManager, "Action2");

            // Sets the rich presence of every signed-in gamer to the Level mode.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.Level;
            }
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (IsActive)
            {
                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(this.activeController);

                // MissionGrant is 1000 per completed assignment, from 0 when Untrained up to 5000
                // after CarDriving. It is reassigned on each active frame from the stage, so it
                // never accumulates.
                if (ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.Untrained))
                    ScreenManager.MissionGrant = 0;

                if (ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.MissileTraining))
                    ScreenManager.MissionGrant = 1000;
                if (ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.SharpShooter))
                    ScreenManager.MissionGrant = 2000;
                if (ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.GrenadeTraining))
                    ScreenManager.MissionGrant = 3000;
                if (ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.ActiveWarfare))
                    ScreenManager.MissionGrant = 4000;
                if (ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.CarDriving))
                    ScreenManager.MissionGrant = 5000;

                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;
            }
            



        }

        public override void Draw(GameTime gameTime)
        //match up with corresponding ENUM variable from ScreenManager, that returns trainee's place in the training regime
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            AssignmentsBlock.Draw(spriteBatch);

            // Untrained shows a prompt row from ControllerButtons2 (taken from y 326) and the
            // middle stages one from ControllerButtons (taken from y 432). CarDriving shows none,
            // matching HandleInput ignoring Y at that stage.
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.Untrained))
            {
                spriteBatch.Draw(ControllerButtons2.mSpriteTexture, AssignmentsBlock.Position + new Vector2(285, 490), new Rectangle(0, 326, 288, 54), Color.White, MathHelper.ToRadians(ClipboardAngle), Vector2.Zero, .65f, SpriteEffects.None, 0f);
            }
            else
                if (!this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.CarDriving))
                {
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, AssignmentsBlock.Position + new Vector2(285, 490), new Rectangle(0, 432, 288, 54), Color.White, MathHelper.ToRadians(ClipboardAngle), Vector2.Zero, .65f, SpriteEffects.None, 0f);
                }
            // Drawn at every stage: the strip from y 324 of the same sheet, placed at the lower
            // right of the sheet.
            spriteBatch.Draw(ControllerButtons.mSpriteTexture, AssignmentsBlock.Position + new Vector2(566, 500), new Rectangle(0, 324, 288, 54), Color.White, MathHelper.ToRadians(ClipboardAngle), Vector2.Zero, .65f, SpriteEffects.None, 0f);

            // Only the full grant of 5000, reached once all five assignments are done, is written
            // on the sheet.
            if(ScreenManager.MissionGrant.Equals(5000))
            spriteBatch.DrawString(spriteFont, "Government grants: " + ScreenManager.MissionGrant.ToString(), AssignmentsBlock.Position + new Vector2(460, 464), Color.Black, MathHelper.ToRadians(ClipboardAngle), Vector2.Zero, 1, SpriteEffects.None, 0f);

            // Each stage names the last finished assignment, so it draws that many ticks: one for
            // MissileTraining, up to five for CarDriving. The blocks are separate ifs, but at most
            // one can match a given stage.
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.MissileTraining))
            {

                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionFiringMissiles, Color.White);

            }
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.SharpShooter))
            {

                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionFiringMissiles, Color.White);
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionSharpShooter, Color.White);
            }
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.GrenadeTraining))
            {

                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionFiringMissiles, Color.White);
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionSharpShooter, Color.White);
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionGrenadeTraining, Color.White);
            }
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.ActiveWarfare))
            {

                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionFiringMissiles, Color.White);
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionSharpShooter, Color.White);
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionGrenadeTraining, Color.White);
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionActiveWarfare, Color.White);
            }
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.CarDriving))
            {
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionFiringMissiles, Color.White);
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionSharpShooter, Color.White);
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionGrenadeTraining, Color.White);
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionActiveWarfare, Color.White);
                spriteBatch.Draw(AssignmentCompletedTick.mSpriteTexture, TickPositionCarDriving, Color.White);
            }
            spriteBatch.End();

            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
        #endregion

        #region Active Controllers

        void selectAssignment()
        {
            // SignedInGamers is indexed by PlayerIndex and yields null when no profile is signed
            // in on that pad. In that case the sign-in guide opens for one pane unless the guide
            // is already visible, and this press does nothing else.
            if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null)
            {
                if (Guide.IsVisible == false)
                    Guide.ShowSignIn(1, false);
                return;
            }
                

            // Progress belongs to the gamertag stored in TraineeName. A different gamer who
            // selects takes over the name and restarts from Untrained; the first gamer ever to
            // select is recorded the same way below.
            if (!String.IsNullOrEmpty(ScreenManager.TraineeName)
                && Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]].Gamertag != ScreenManager.TraineeName)
            {
                ScreenManager.TraineeName = Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]].Gamertag;
                ScreenManager.AgentTrainingStage = ScreenManager.TraineePhase.Untrained;
            }

            if (String.IsNullOrEmpty(ScreenManager.TraineeName))
            {
                ScreenManager.TraineeName = Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]].Gamertag;
                ScreenManager.AgentTrainingStage = ScreenManager.TraineePhase.Untrained;
            }

            // Dispatches to the assignment after the last completed one; for example, stage
            // SharpShooter pushes TrainingAcademy_GrenadeTraining. AddScreen puts it on top, and
            // this screen is not exited.
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.Untrained))
            {
                this.ScreenManager.AddScreen(new TrainingAcademy_FiringMissiles());
                return;
            }
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.MissileTraining))
            {
                this.ScreenManager.AddScreen(new TrainingAcademy_SharpShooter());
                return;
            }
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.SharpShooter))
            {
                this.ScreenManager.AddScreen(new TrainingAcademy_GrenadeTraining());
                return;
            }
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.GrenadeTraining))
            {
                this.ScreenManager.AddScreen(new TrainingAcademy_ActiveWarfare());
                return;
            }
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.ActiveWarfare))
            {
                this.ScreenManager.AddScreen(new TrainingAcademy_CarDriving());
                return;
            }
            // After the final assignment, pauses Action2Music and passes a new MainMenu to
            // LoadingScreen.Load.
            if (this.ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.CarDriving))
            {
                AudioManager.Action2Music.Pause();
                LoadingScreen.Load(ScreenManager, false, new MainMenu());
                
            }
        }

        /// <summary>
        /// Pauses Action2Music before passing a new MainMenu to LoadingScreen.Load.
        /// </summary>
        void moveToMenuScreen()
        {
            AudioManager.Action2Music.Pause();
            LoadingScreen.Load(ScreenManager, false, new MainMenu());
        }

        #endregion
    }
}
