/*
 * Runs a shop screen where the controlling player spends points on a gun, grenades or bullets. On
 * each active frame Update polls the keyboard and that player's gamepad, moves a selection code
 * around a two-column grid and repositions the highlight and message. A fresh A press opens a
 * confirmation box, and accepting it calls makePurchase. Points are copied from ScreenManager in
 * LoadContent and kept in PointsInHand, while gun, grenade and bullet changes go straight to
 * ScreenManager; moveOnToNextScreen writes the points back and fills LeaderMissionStats. Exiting
 * with X is offered only after a short timer following entry has run out.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameStateManagement
{
    class TraderJoseEB : GameScreen
    {
        #region Fields
        
        //Confirmation Message boxes
        private MessageBoxScreen confirmExitShopMessageBox;
        private MessageBoxScreen confirmPurchaseMessageBox;

        private const int HOLD_FIGHTERSELECTIONSCREEN = 100;
        private Sprite ControllerButtons;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// One-pixel offset for the grey shadow copy of the points text in Draw.
        /// </summary>
        private Vector2 shadowOffset = Vector2.One;
        Sprite MachineGun1;
        Sprite MachineGun2;
        Sprite MachineGun3;
        Sprite Bullets;
        Sprite Belts;
        Sprite Grenades;
        Sprite SoldOut;
        private GamePadState player1GamePadState;
        private GamePadState player1PreviousGamePadState;
        private PlayerIndex controllingPlayer;
        private int holdMe = 2;
        /// <summary>
        /// Selection codes are row times ten plus column: 11, 21 and 31 run down the left column
        /// and 12 and 22 down the right, with no 32.
        /// </summary>
        private int currentlySelectedItem = 11; //the front rack with long shot gun is 'on' at first
        float currentGamePosition;
        SpriteFont spriteFont;
        private KeyboardState newKeyBoardState;
        private KeyboardState previousKeyboardState;
        ContentManager content;
        SpriteFont gameFont;
        Sprite TraderJoseShop;
        Sprite CurrentMessage;
        Viewport vp;
        string currentInventory;
        const string InventoryTextTemplate = "Gun Type: {0}\nGrenades: {1}\nBullets: {2}\n" + "Points in hand: {3}";
        Sprite HighlightedDrawer;

        /// <summary>
        /// Source regions in the CurrentMessage texture, each a 432x150 strip; highlightItem copies
        /// one into MessageRect, and Draw uses it unless the no-points message or the inventory
        /// text is showing.
        /// </summary>
        Rectangle SprayerGunRect = new Rectangle(0, 310, 432, 150);
        Rectangle MachineGunRect = new Rectangle(0, 0, 432, 150);
        Rectangle LongShotGunRect = new Rectangle(0, 158, 432, 150);
        Rectangle BulletsRect = new Rectangle(0, 620, 432, 150);
        Rectangle GrenadesRect = new Rectangle(0, 468, 432, 150);
        Rectangle NoMorePointsRect = new Rectangle(0, 920, 432, 150);
        Rectangle MessageRect = new Rectangle(0, 0, 432, 150);

        bool timeToMoveOn = false;
        /// <summary>
        /// Zero means not yet started; Update stores the whole-second game time here on the first
        /// frame whose second is nonzero.
        /// </summary>
        int entryTime = 0;
        int elapsedSeconds = 0;
        Random random = new Random();

        int grenadesPurchased = 0;
        /// <summary>
        /// Working copy of ScreenManager.PointsEarned; purchases subtract from it, and it is
        /// written back only in moveOnToNextScreen.
        /// </summary>
        int PointsInHand;
        int MinPointsRequiredForPurchase;
        /// <summary>
        /// Starts as ReadyForPurchase, the enum's default value, and nothing in this screen sets it
        /// back once it becomes NoMorePoints.
        /// </summary>
        GameState currentGameState;
        bool showInventory = false;

        /// <summary>
        /// Limits a visit to one gun purchase, whichever of codes 11 or 31 is bought first;
        /// grenades and bullets can be bought repeatedly.
        /// </summary>
        bool gunPurchaseCompleted = false;

        #region TitleOverlay Init

        bool showTitleOverlay = true;
        int screenEntryTime = 0;
        /// <summary>
        /// Whole seconds, compared with a strict greater-than in Update.
        /// </summary>
        int holdTitleOverlay = 3;
        Sprite TZTitleOverlay;
        #endregion
        #endregion

        #region Constructor
        public TraderJoseEB()
        {
            //animate the screen
            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);
        }
        #endregion

        #region Handle Input
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (input.PauseGame)
                return;

            // The exit prompt appears only after Update has set timeToMoveOn, and X on any of the
            // four gamepads opens it, not just on the controlling player's pad.
            if (timeToMoveOn)
            {
                for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                {
                    if (GamePad.GetState(playerIndex).Buttons.X == ButtonState.Pressed)
                    {
                        AudioManager.PlaySound(ScreenManager, "Error");
                        confirmExitShopMessageBox = new MessageBoxScreen("Are you sure you want to exit the shop ?");
                        confirmExitShopMessageBox.Accepted += ConfirmExitShopAccepted;
                        confirmExitShopMessageBox.Cancelled += ConfirmMessageBoxCancelled;
                        ScreenManager.AddScreen(confirmExitShopMessageBox);
                        // Returning after the first matching pad means one poll opens at most one
                        // box.
                        return;
                    }
                }
            }
        }

        void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            // Removes only the box it opened; the shop screen stays in place.
            ScreenManager.RemoveScreen(confirmExitShopMessageBox);
        }

        void ConfirmExitShopAccepted(object sender, EventArgs e)
        {
            // Leaving goes through moveOnToNextScreen, so points and stats are saved before the
            // next screens load.
            moveOnToNextScreen();
        }
        #endregion

        #region LoadContent
        public override void LoadContent()
        {
            // Created only once; UnloadContent releases everything loaded through it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = content.Load<SpriteFont>("gamefont");
            vp = ScreenManager.GraphicsDevice.Viewport;

            // Only the first active controller drives selection and purchases in Update.
            controllingPlayer = ScreenManager.ActiveControllers[0];
            PointsInHand = ScreenManager.PointsEarned;
            MinPointsRequiredForPurchase = ScreenManager.MinPointsRequiredForPurchase;

            TraderJoseShop = new Sprite();
            TraderJoseShop.LoadContent(content, "TraderJose");
            TraderJoseShop.Position = new Vector2(0, 0);
            TraderJoseShop.Scale = 1.0f;

            CurrentMessage = new Sprite();
            CurrentMessage.LoadContent(content, "TraderJose_CurrentItemMessage");
            
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1;
            ControllerButtons.LoadContent(content, "ControllerButtons1");

            HighlightedDrawer = new Sprite();
            HighlightedDrawer.LoadContent(content, "HighlightedDrawer");
            HighlightedDrawer.Scale = 1.0f;
            // Replaced by highlightItem on the first active Update.
            HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(85, 171);

            MachineGun1 = new Sprite();
            MachineGun1.Scale = 1;
            MachineGun1.LoadContent(content, "MachineGun1");
            MachineGun1.Position = TraderJoseShop.Position + new Vector2(95, 185);

            MachineGun2 = new Sprite();
            MachineGun2.Scale = 1;
            MachineGun2.LoadContent(content, "MachineGun2");
            MachineGun2.Position = TraderJoseShop.Position + new Vector2(85, 105);

            MachineGun3 = new Sprite();
            MachineGun3.Scale = 1;
            MachineGun3.LoadContent(content, "MachineGun3");
            MachineGun3.Position = TraderJoseShop.Position + new Vector2(95, 280);

            Grenades = new Sprite();
            Grenades.Scale = 1;
            Grenades.LoadContent(content, "Grenades");
            Grenades.Position = TraderJoseShop.Position + new Vector2(770, 130);

            Bullets = new Sprite();
            Bullets.Scale = 1;
            Bullets.LoadContent(content, "BulletShells");
            Bullets.Position = TraderJoseShop.Position + new Vector2(778, 225);

            Belts = new Sprite();
            Belts.Scale = 1;
            Belts.LoadContent(content,"Belts");
            Belts.Position = TraderJoseShop.Position + new Vector2(430, 195);

            SoldOut = new Sprite();
            SoldOut.Scale = 0.5f;
            SoldOut.LoadContent(content, "SoldOut");

            TZTitleOverlay = new Sprite();
            TZTitleOverlay.Scale = 1;
            TZTitleOverlay.LoadContent(content, "TraderJozeTitle");
            // Centres the title with integer division: a 1280x720 viewport and a 400x200 texture
            // give (440, 260).
            TZTitleOverlay.Position = new Vector2((vp.Width - TZTitleOverlay.mSpriteTexture.Width) / 2, (vp.Height - TZTitleOverlay.mSpriteTexture.Height) / 2);

            //once the load has finished, we use ResetElapsedTime to tell the update timer not to count the time spent loading
            ScreenManager.Game.ResetElapsedTime();

            //DropShadow font
            spriteBatch = ScreenManager.SpriteBatch;
            spriteFont = content.Load<SpriteFont>("Arial");


            SignedInGamer gamer;

            // Presence
            for (int c = 0; c < Gamer.SignedInGamers.Count; c++)
            {
                // Each signed-in gamer gets the same presence mode, with the current points as its
                // value.
                gamer = Gamer.SignedInGamers[c];
                gamer.Presence.PresenceMode = GamerPresenceMode.AshesActionVersusMode;
                gamer.Presence.PresenceValue = PointsInHand;
            }

        }

        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(controllingPlayer);

                if (showTitleOverlay)
                {
                    if (screenEntryTime.Equals(0))
                    {
                        // While the game clock is under one second this stores zero again, so
                        // timing effectively starts at the first whole second.
                        screenEntryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    }

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
                    // Because the test is strict, an entry at 125.4 s (stored as 125) clears the
                    // overlay on the first frame at 129.0 s, 3.6 s later.
                    if ((elapsedSeconds - screenEntryTime) > holdTitleOverlay)
                    {
                        showTitleOverlay = false;
                    }
                }

                if (!timeToMoveOn)
                {
                    if (entryTime.Equals(0))
                    {
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                    }

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
                    // Same scheme with holdMe at 2: an entry stored as 125 unlocks the X exit
                    // prompt at 128.0 s.
                    if ((elapsedSeconds - entryTime) > holdMe)
                    {
                        timeToMoveOn = true;
                    }
                }

                // Reset every frame, so the inventory text shows only while Y is held; Y is
                // level-triggered, unlike the edge-triggered moves below, and it takes priority
                // over them through the else-if chain.
                showInventory = false;

                //is checking inventory requested ?
                if (player1GamePadState.IsButtonDown(Buttons.Y) || newKeyBoardState.IsKeyDown(Keys.Y))
                {
                    checkInventory();
                    showInventory = true;
                }
                //buttons code from detail view screen
                else if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickDown)) ||
                        (newKeyBoardState.IsKeyDown(Keys.Down) && previousKeyboardState.IsKeyUp(Keys.Down)))
                {

                    // Down is blocked on the bottom cells 31 and 22, giving 11→21→31 and 12→22.
                    if (!((currentlySelectedItem.Equals(31)) || (currentlySelectedItem.Equals(22))))
                    {
                        currentlySelectedItem += 10;
                    }
                }
                else if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickUp)) ||
                            (newKeyBoardState.IsKeyDown(Keys.Up) && previousKeyboardState.IsKeyUp(Keys.Up)))
                {
                    // Up mirrors down and is blocked on the top cells 11 and 12.
                    if (!((currentlySelectedItem.Equals(11)) || (currentlySelectedItem.Equals(12))))
                    {
                        currentlySelectedItem -= 10;
                    }
                }
                else if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft)) ||
                            (newKeyBoardState.IsKeyDown(Keys.Left) && previousKeyboardState.IsKeyUp(Keys.Left)))
                {
                    // Left is blocked on the left column, giving 12→11 and 22→21.
                    if (!((currentlySelectedItem.Equals(11)) || (currentlySelectedItem.Equals(21)) || (currentlySelectedItem.Equals(31))))
                    {
                        currentlySelectedItem--;
                    }
                }
                else if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickRight)) ||
                            (newKeyBoardState.IsKeyDown(Keys.Right) && previousKeyboardState.IsKeyUp(Keys.Right)))
                {
                    // Right is blocked on the right column, giving 11→12 and 21→22, while 31 jumps
                    // to 22 because code 32 has no cell.
                    if (!((currentlySelectedItem.Equals(12)) || (currentlySelectedItem.Equals(22))))
                    {


                        if (currentlySelectedItem.Equals(31))
                        {
                            currentlySelectedItem = 22;

                        }
                        else
                        {
                            currentlySelectedItem++;
                        }

                    }

                }

                // Runs every frame, so the highlight and message always follow the current code.
                highlightItem();

                //Check for game states and prompts
                if (currentGameState.Equals(GameState.NoMorePoints))
                {
                    // The previous states are still saved before the early return so that edge
                    // detection stays correct; with no points left A is ignored, while navigation
                    // and Y above keep working.
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;
                    return;

                }

                // The state flips to NoMorePoints here and takes effect through the next frame's
                // early return.
                if (PointsInHand >= MinPointsRequiredForPurchase)
                {
                    if ((player1GamePadState.IsButtonDown(Buttons.A) && player1PreviousGamePadState.IsButtonUp(Buttons.A)) ||
                        (newKeyBoardState.IsKeyDown(Keys.A) && previousKeyboardState.IsKeyUp(Keys.A)))
                        {
                            // Checks the price only; the box's Accepted handler calls
                            // makePurchase, which checks the price again.
                            if(isPurchaseIsPossible())
                            {
                                AudioManager.PlaySound(ScreenManager, "Error");
                                confirmPurchaseMessageBox = new MessageBoxScreen("Confirm purchase?");
                                confirmPurchaseMessageBox.Accepted += ConfirmPurchaseAccepted;
                                confirmPurchaseMessageBox.Cancelled += ConfirmPurchaseMessageBoxCancelled;
                                ScreenManager.AddScreen(confirmPurchaseMessageBox);
                            }
                        }
                }//max point condition
                else
                {
                    currentGameState = GameState.NoMorePoints;
                }

                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;
            }
        }

        private bool isPurchaseIsPossible()
        {
            bool positiveOutput = true;

            // Code 21 always fails, and unlisted codes fall through to true, though navigation
            // reaches only the five listed.
            switch (currentlySelectedItem)
            {
                case 11:
                    {
                        //Not enough points to purchase
                        if (PointsInHand < ScreenManager.PriceLongShot)
                        {
                            positiveOutput = false;
                        }
                    }
                    break;

                case 21:
                    //this means only Sold Out is available
                    {
                        positiveOutput = false;
                    }
                    break;

                case 31:
                    {
                        //Not enough points to purchase
                        if (PointsInHand < ScreenManager.PriceMachineGun)
                        {
                            positiveOutput = false;
                        }
                    }

                    break;

                case 12:
                    {
                        //Not enough points to purchase
                        if (PointsInHand < ScreenManager.PriceGrenade)
                        {
                            positiveOutput = false;
                        }
                    }

                    break;

                case 22:
                    {
                        //Not enough points to purchase
                        if (PointsInHand < ScreenManager.PriceBullets)
                        {
                            positiveOutput = false;
                        }
                    }
                    break;
            }

            return positiveOutput;
        }

        void ConfirmPurchaseAccepted(object sender, EventArgs e)
        {
            makePurchase();         
        }

        void ConfirmPurchaseMessageBoxCancelled(object sender, EventArgs e)
        {
            ScreenManager.RemoveScreen(confirmPurchaseMessageBox);
        }


        enum GameState
        {
            ReadyForPurchase,
            NoMorePoints,
        }

        /// <summary>
        /// Builds the inventory text from ScreenManager's gun, grenade and bullet counts and the
        /// working points; any gun type not matched below is shown as Rifle.
        /// </summary>
        private void checkInventory()
        {
            string currentGun = "Rifle"; ;
            if (ScreenManager.SelectedGun.Equals(GameStateManagement.ScreenManager.GunType.Sprayer))
            {
                currentGun = "Sprayer";
            }
            else if (ScreenManager.SelectedGun.Equals(GameStateManagement.ScreenManager.GunType.MachineGun))
            {
                currentGun = "Machine Gun";
            }
            else if (ScreenManager.SelectedGun.Equals(GameStateManagement.ScreenManager.GunType.LongShot))
            {
                currentGun = "Long Shot";
            }
            
            currentInventory = string.Format(InventoryTextTemplate, 
                                             currentGun, 
                                             ScreenManager.GrenadeCount,
                                             ScreenManager.BulletCount,
                                             PointsInHand);
        }

        /// <summary>
        /// Maps each code to a drawer position and a message region; any other code leaves both
        /// unchanged.
        /// </summary>
        private void highlightItem()
        {
            if (currentlySelectedItem.Equals(11))
            {
                HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(75, 171);
                MessageRect = SprayerGunRect;
                return;
            }
            
            if (currentlySelectedItem.Equals(21))
            {
                HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(75, 255);
                MessageRect = MachineGunRect;
                return;
            }
            
            if (currentlySelectedItem.Equals(31))
            {
                HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(75, 338);
                MessageRect = LongShotGunRect;
                return;
            }
            
            if (currentlySelectedItem.Equals(12))
            {
                HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(755, 172);
                MessageRect = GrenadesRect;     
                return;
            }
            
            
            if (currentlySelectedItem.Equals(22))
            {
                HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(755, 257);
                MessageRect = BulletsRect ;
                return;
            }

        }

        private void makePurchase()
        {
            // Each case rechecks its price before subtracting, so a purchase always leaves
            // PointsInHand at zero or more; code 21 has no case and buys nothing.
            switch (currentlySelectedItem)
            {
                case 11:
                    // Either gun purchase sets gunPurchaseCompleted, so a later accepted
                    // confirmation on 11 or 31 changes nothing.
                    if (gunPurchaseCompleted.Equals(false))
                    {
                        if (PointsInHand >= ScreenManager.PriceLongShot)
                        {
                            ScreenManager.SelectedGun = ScreenManager.GunType.LongShot;

                            ScreenManager.BulletLife = 600; 

                            PointsInHand -= ScreenManager.PriceLongShot;

                            gunPurchaseCompleted = true;
                        }
                    }
                    break;


                case 31:

                    if (gunPurchaseCompleted.Equals(false))
                    {
                        if (PointsInHand >= ScreenManager.PriceMachineGun)
                        {
                            ScreenManager.SelectedGun = ScreenManager.GunType.MachineGun;
                            PointsInHand -= ScreenManager.PriceMachineGun;

                            gunPurchaseCompleted = true;

                        }
                    }
                    break;

                case 12:
                    if (PointsInHand >= ScreenManager.PriceGrenade)
                    {
                        // With 250 points and a grenade price of 100, for example, two purchases
                        // leave 50 points and add 2 grenades, and isPurchaseIsPossible then
                        // refuses a third.
                        ScreenManager.GrenadeCount++;
                        PointsInHand -= ScreenManager.PriceGrenade;

                        // Counted toward the medal check in moveOnToNextScreen.
                        grenadesPurchased++;
                    }
                    break;

                case 22:
                    if (PointsInHand >= ScreenManager.PriceBullets)
                    {
                        // Each bullet purchase adds 10 rounds for one price.
                        ScreenManager.BulletCount += 10;
                        PointsInHand -= ScreenManager.PriceBullets;

                    }
                    break;

            }
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            spriteBatch.Begin();
            // The background is stretched over the whole viewport and tinted grey by
            // TransitionAlpha, so it darkens while the screen transitions.
            spriteBatch.Draw(TraderJoseShop.mSpriteTexture, new Rectangle(0, 0, vp.Width, vp.Height), new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            //Controller Buttons
            spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, TraderJoseShop.Position.Y + 375), new Rectangle(0, 217, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
            // These strips of the button sheet are drawn at scale 0.65, so each 288x54 region
            // appears at about 187x35, stacked at offsets 0, 34, 68 and 108 below y 375.
            spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, (TraderJoseShop.Position.Y + 375) + 34), new Rectangle(0, 271, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
            spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, (TraderJoseShop.Position.Y + 375) + 68), new Rectangle(0, 430, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
            spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, (TraderJoseShop.Position.Y + 375) + 108), new Rectangle(0, 326, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);

            //Current Button Message
            if (currentGameState.Equals(GameState.NoMorePoints) && !showInventory)
            {
                // The no-points message shows unless Y is held, in which case the inventory text
                // replaces it.
                spriteBatch.Draw(CurrentMessage.mSpriteTexture, new Vector2(370, 400), NoMorePointsRect, Color.White);

            }
            else if (showInventory)
            {
                
                spriteBatch.DrawString(spriteFont, currentInventory, TraderJoseShop.Position + new Vector2(370, 400), Color.Yellow);
                
            }
            else
            {
                
                spriteBatch.Draw(CurrentMessage.mSpriteTexture, TraderJoseShop.Position + new Vector2(370, 400), MessageRect, Color.White);
            }

            
            

            // The sold-out stamp, rotated 15 degrees, marks code 21 while purchases are still
            // possible.
            if (currentlySelectedItem.Equals(21) && !currentGameState.Equals(GameState.NoMorePoints))
            {
                spriteBatch.Draw(SoldOut.mSpriteTexture, TraderJoseShop.Position + new Vector2(450, 420), null, Color.White, MathHelper.ToRadians(15), Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            // The shadow copy is drawn first, one pixel down and right, so the yellow text on top
            // keeps a grey edge.
            spriteBatch.DrawString(spriteFont, "Available Points: " + PointsInHand.ToString(), new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Top) + shadowOffset, Color.LightGray);
            spriteBatch.DrawString(spriteFont, "Available Points: " + PointsInHand.ToString(), new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Top), Color.Yellow);
            // Item sprites draw over the highlight, and the title overlay draws last so it covers
            // everything during its first seconds.
            HighlightedDrawer.Draw(spriteBatch);
            MachineGun1.Draw(spriteBatch);
            MachineGun2.Draw(spriteBatch);
            MachineGun3.Draw(spriteBatch);
            Grenades.Draw(spriteBatch);
            Bullets.Draw(spriteBatch);
            Belts.Draw(spriteBatch);


            if (showTitleOverlay)
            {
                TZTitleOverlay.Draw(spriteBatch);
            }
            

            spriteBatch.End();
            // If the game is transitioning between screens, fade the back buffer towards black
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

        }
        #endregion

        private void moveOnToNextScreen()
        {
            // ScreenManager.PointsEarned keeps the total from entry until this line.
            ScreenManager.PointsEarned = PointsInHand;
            ScreenManager.LeaderMissionStats.Is2PlayerGame = ScreenManager.Is2PlayerGame;
            ScreenManager.LeaderMissionStats.MissionLevel = (int)ScreenManager.MissionLevel;

        
            ScreenManager.LeaderMissionStats.PurchasedGunType = (int)ScreenManager.SelectedGun;
            ScreenManager.LeaderMissionStats.TotalGrenadeCount = ScreenManager.GrenadeCount;
            ScreenManager.LeaderMissionStats.TotalBulletCount = ScreenManager.BulletCount;
            ScreenManager.LeaderMissionStats.TotalPoints = ScreenManager.PointsEarned;
            ScreenManager.LeaderMissionStats.StageLevel = 8;


            // Only grenades bought during this screen's visit count, because grenadesPurchased
            // starts at zero for each instance.
            if (grenadesPurchased >= 3)
            {
                ScreenManager.LeaderMissionStats.Medal32_SmartTrader = true;
            }

            
            LoadingScreen.Load(ScreenManager, false, new BackgroundScreen(),new MissionObjectiveScreen_EB());


        }

    }

}
