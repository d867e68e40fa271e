/*
 * Runs the shop screen between missions, where the player spends points on a gun, grenades or
 * bullets before moving on. LoadContent copies the shared points total into PointsInHand and
 * places the sprites. Update reads one controller and the keyboard, moves a selection code around
 * a five-slot grid, and on a fresh A press opens a confirmation box whose Accepted handler calls
 * makePurchase. Purchases change the ScreenManager's gun and ammo values at once but spend only
 * the local PointsInHand, which moveOnToNextScreen writes back when the player confirms leaving
 * with X. Draw renders the shop, highlight, message panel and a title overlay that disappears
 * after a few seconds.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameStateManagement
{
    class TraderJose : GameScreen
    {
        const int HOLD_FIGHTERSELECTIONSCREEN = 100;
        /// <summary>
        /// Filled by checkInventory with the gun name, grenade count, bullet count and local
        /// points, in that order; the \n breaks give a four-line block.
        /// </summary>
        const string InventoryTextTemplate = "Gun Type: {0}\nGrenades: {1}\nBullets: {2}\nPoints in hand: {3}";

        /// <summary>
        /// Kept as fields so the cancel handlers can remove the exact box that was pushed.
        /// </summary>
        MessageBoxScreen confirmExitShopMessageBox;
        MessageBoxScreen confirmPurchaseMessageBox;
        Sprite ControllerButtons;
        SpriteBatch spriteBatch;

        Sprite MachineGun1;
        Sprite MachineGun2;
        Sprite MachineGun3;
        Sprite Bullets;
        Sprite Belts;
        Sprite Grenades;
        Sprite SoldOut;
        /// <summary>
        /// Current and previous states are compared for edge detection: a move or an A press counts
        /// only on the frame the button goes from up to down.
        /// </summary>
        GamePadState player1GamePadState;
        GamePadState player1PreviousGamePadState;

        PlayerIndex controllingPlayer;

        Random random = new Random();
        /// <summary>
        /// Offset of the light-gray shadow copy of the points text, one pixel right and one down.
        /// </summary>
        Vector2 shadowOffset = Vector2.One;
        float currentGamePosition;
        SpriteFont spriteFont;
        KeyboardState newKeyBoardState;
        KeyboardState previousKeyboardState;

        ContentManager content;
        SpriteFont gameFont;
        Sprite TraderJoseShop;
        Sprite CurrentMessage;

        Viewport vp;
        /// <summary>
        /// Seconds after the first active update before the X exit prompt is accepted; the test is
        /// strictly greater, so with whole seconds the prompt unlocks three seconds after entry.
        /// </summary>
        private int holdMe = 2;

        string currentInventory;
        /// <summary>
        /// Selection code: the tens digit is the row (1 to 3) and the units digit the column (1
        /// left, 2 right). Only 11, 21, 31, 12 and 22 are reachable, and navigation in Update,
        /// highlightItem, isPurchaseIsPossible, makePurchase and Draw all branch on these values.
        /// </summary>
        int currentlySelectedItem = 11;
        Sprite HighlightedDrawer;
        bool timeToMoveOn = false;
        /// <summary>
        /// Zero means not yet captured; Update stores the truncated game time in seconds on the
        /// first active frame.
        /// </summary>
        int entryTime = 0;
        int elapsedSeconds = 0;

        /// <summary>
        /// Local working balance; purchases subtract from it, and it reaches
        /// ScreenManager.PointsEarned only in moveOnToNextScreen.
        /// </summary>
        int PointsInHand;
        int MinPointsRequiredForPurchase;

        /// <summary>
        /// Source regions inside the CurrentMessage texture, each 432 by 150; highlightItem copies
        /// one into MessageRect for Draw, and Draw uses NoMorePointsRect directly.
        /// </summary>
        Rectangle SprayerGunRect = new Rectangle(0, 310, 432, 150);
        Rectangle MachineGunRect = new Rectangle(0, 0, 432, 150);
        Rectangle LongShotGunRect = new Rectangle(0, 158, 432, 150);
        Rectangle BulletsRect = new Rectangle(0, 620, 432, 150);
        Rectangle GrenadesRect = new Rectangle(0, 468, 432, 150);
        Rectangle NoMorePointsRect = new Rectangle(0, 920, 432, 150);
        Rectangle MessageRect = new Rectangle(0, 0, 432, 150);

        /// <summary>
        /// Counts grenades bought on this visit only; three or more sets the medal flag on exit.
        /// </summary>
        int grenadesPurchased = 0;

        /// <summary>
        /// Starts at ReadyForPurchase, the enum default, and in this screen only ever changes to
        /// NoMorePoints.
        /// </summary>
        GameState currentGameState;
        /// <summary>
        /// Limits gun purchases to one per visit; grenades and bullets have no such limit.
        /// </summary>
        bool gunPurchaseCompleted;
        enum GameState
        {
            ReadyForPurchase,
            NoMorePoints
        }

        private bool showInventory = false;

        private bool showTitleOverlay = true;
        /// <summary>
        /// Seconds the title overlay stays up, measured from screenEntryTime in the same way holdMe
        /// is measured from entryTime.
        /// </summary>
        private int holdTitleOverlay = 3;
        private int screenEntryTime = 0;

        Sprite TZTitleOverlay;

        public TraderJose()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (input.PauseGame)
            {
                return;
            }
            // The exit prompt is ignored until Update has set timeToMoveOn after the holdMe delay.
            // X is polled on all four gamepads, not just the controlling player, and it is read by
            // its current state rather than as a fresh press.
            if (timeToMoveOn)
            {
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (GamePad.GetState(i).Buttons.X == ButtonState.Pressed)
                    {
                        AudioManager.PlaySound(ScreenManager, "Error");
                        confirmExitShopMessageBox = new MessageBoxScreen("Are you sure you want to exit the shop ?");
                        // Accepting leaves the shop through moveOnToNextScreen; cancelling only
                        // removes this box.
                        confirmExitShopMessageBox.Accepted += ConfirmExitShopAccepted;
                        confirmExitShopMessageBox.Cancelled += ConfirmMessageBoxCancelled;

                        ScreenManager.AddScreen(confirmExitShopMessageBox);
                        return;
                    }
                }
            }
        }

        void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            ScreenManager.RemoveScreen(confirmExitShopMessageBox);
        }

        void ConfirmExitShopAccepted(object sender, EventArgs e)
        {

            moveOnToNextScreen();
        }

        public override void LoadContent()
        {
            // Created once and reused on a later load; UnloadContent releases everything loaded
            // through it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = content.Load<SpriteFont>("gamefont");
            vp = ScreenManager.GraphicsDevice.Viewport;

            // Only the first active controller drives navigation and purchases in Update.
            controllingPlayer = ScreenManager.ActiveControllers[0];
            // Copied into a local value: purchases spend it here until moveOnToNextScreen stores
            // it back.
            PointsInHand = ScreenManager.PointsEarned;
            MinPointsRequiredForPurchase = ScreenManager.MinPointsRequiredForPurchase;

            TraderJoseShop = new Sprite();
            TraderJoseShop.LoadContent(content, "TraderJose");
            TraderJoseShop.Position = new Vector2(0, 0);
            TraderJoseShop.Scale = 1f;

            CurrentMessage = new Sprite();
            CurrentMessage.LoadContent(content, "TraderJose_CurrentItemMessage");

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1f;
            ControllerButtons.LoadContent(content, "ControllerButtons1");

            HighlightedDrawer = new Sprite();
            HighlightedDrawer.LoadContent(content, "HighlightedDrawer");
            HighlightedDrawer.Scale = 1f;
            // Initial spot only; highlightItem repositions the highlight on every active update.
            HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(85, 171);

            MachineGun1 = new Sprite();
            MachineGun1.Scale = 1f;
            MachineGun1.LoadContent(content, "MachineGun1");
            MachineGun1.Position = TraderJoseShop.Position + new Vector2(95, 185);

            MachineGun2 = new Sprite();
            MachineGun2.Scale = 1f;
            MachineGun2.LoadContent(content, "MachineGun2");
            MachineGun2.Position = TraderJoseShop.Position + new Vector2(85, 105);

            MachineGun3 = new Sprite();
            MachineGun3.Scale = 1f;
            MachineGun3.LoadContent(content, "MachineGun3");
            MachineGun3.Position = TraderJoseShop.Position + new Vector2(95, 280);

            Grenades = new Sprite();
            Grenades.Scale = 1f;
            Grenades.LoadContent(content, "Grenades");
            Grenades.Position = TraderJoseShop.Position + new Vector2(770, 130);

            Bullets = new Sprite();
            Bullets.Scale = 1f;
            Bullets.LoadContent(content, "BulletShells");
            Bullets.Position = TraderJoseShop.Position + new Vector2(778, 225);

            Belts = new Sprite();
            Belts.Scale = 1f;
            Belts.LoadContent(content, "Belts");
            Belts.Position = TraderJoseShop.Position + new Vector2(430, 195);

            SoldOut = new Sprite();
            // Position is not set here because Draw passes its own position when stamping this
            // sprite.
            SoldOut.Scale = 0.5f;
            SoldOut.LoadContent(content, "SoldOut");

            TZTitleOverlay = new Sprite();
            TZTitleOverlay.Scale = 1f;
            TZTitleOverlay.LoadContent(content, "TraderJozeTitle");
            // Centres the overlay from the texture size with integer division; for example, a
            // 1280-wide viewport and a 600-wide texture give x = 340.
            TZTitleOverlay.Position = new Vector2((vp.Width - TZTitleOverlay.mSpriteTexture.Width) / 2,
                (vp.Height - TZTitleOverlay.mSpriteTexture.Height) / 2);

            // Stops the game loop from trying to catch up for the time spent loading.
            ScreenManager.Game.ResetElapsedTime();

            spriteBatch = ScreenManager.SpriteBatch;
            spriteFont = content.Load<SpriteFont>("Arial");

            // Publishes the points balance as the presence value of each signed-in gamer.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = (GamerPresenceMode)62;
                gamer.Presence.PresenceValue = PointsInHand;
            }

        }

        public override void UnloadContent()
        {
            // Frees the assets loaded through this screen's own ContentManager.
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Read the keyboard and gamepad.
            if (IsActive)
            {
                // Input, timers and selection are processed only while IsActive is true; the
                // previous-state fields are not refreshed otherwise.
                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(controllingPlayer);

                if (showTitleOverlay)
                {
                    // Zero is the not-yet-captured marker; both timers use truncated whole seconds
                    // of total game time.
                    if (screenEntryTime.Equals(0))
                        screenEntryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
                    // Hides the overlay once more than holdTitleOverlay seconds have passed; for
                    // example, entry at 10 s hides it at 14 s.
                    if ((elapsedSeconds - screenEntryTime) > holdTitleOverlay)
                    {
                        showTitleOverlay = false;
                    }
                }
                if (!timeToMoveOn)
                {
                    if (entryTime.Equals(0))
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
                    // For example, entry at 10 s sets timeToMoveOn at 13 s, after which this block
                    // no longer runs.
                    if ((elapsedSeconds - entryTime) > holdMe)
                    {
                        timeToMoveOn = true;
                    }
                }

                // Cleared each frame so the inventory shows only while Y is held. Because the
                // direction checks are else branches, holding Y also blocks navigation, and at
                // most one direction is applied per frame.
                showInventory = false;
                if (player1GamePadState.IsButtonDown(Buttons.Y) || newKeyBoardState.IsKeyDown(Keys.Y))
                {
                    checkInventory();
                    showInventory = true;
                }
                else
                    if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickDown)) ||
                        (player1GamePadState.IsButtonDown(Buttons.DPadDown) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadDown)) ||
                        (newKeyBoardState.IsKeyDown(Keys.Down) && previousKeyboardState.IsKeyUp(Keys.Down)))
                    {
                        // Down adds 10 to move to the next row, except at the bottom of each
                        // column: 31 on the left and 22 on the right, which has only two rows.
                        if (currentlySelectedItem != 31 && currentlySelectedItem != 22)
                            currentlySelectedItem += 10;
                    }
                    else if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickUp)) ||
                             (player1GamePadState.IsButtonDown(Buttons.DPadUp) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadUp)) ||
                             (newKeyBoardState.IsKeyDown(Keys.Up) && previousKeyboardState.IsKeyUp(Keys.Up)))
                    {
                        // Up subtracts 10, except from the top row, 11 and 12.
                        if (currentlySelectedItem != 11 && currentlySelectedItem != 12)
                            currentlySelectedItem -= 10;
                    }
                    else if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft)) ||
                             (player1GamePadState.IsButtonDown(Buttons.DPadLeft) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadLeft)) ||
                             (newKeyBoardState.IsKeyDown(Keys.Left) && previousKeyboardState.IsKeyUp(Keys.Left)))
                    {
                        // Left moves 12 to 11 or 22 to 21; codes already in the left column stay
                        // put.
                        if (currentlySelectedItem != 11 && currentlySelectedItem != 21 && currentlySelectedItem != 31)
                            currentlySelectedItem--;
                    }
                    else if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickRight)) ||
                             (player1GamePadState.IsButtonDown(Buttons.DPadRight) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadRight)) ||
                             (newKeyBoardState.IsKeyDown(Keys.Right) && previousKeyboardState.IsKeyUp(Keys.Right)))
                    {
                        // Right adds 1 from 11 or 21. Row 3 has no right slot, so 31 jumps to 22,
                        // the bottom of the right column.
                        if ((currentlySelectedItem != 12 && currentlySelectedItem != 22))
                        {
                            if (currentlySelectedItem.Equals(31))
                                currentlySelectedItem = 22;
                            else
                                currentlySelectedItem++;
                        }
                    }

                // Runs every active frame so the highlight and message panel always match the
                // current code.
                highlightItem();

                // Once out of points, the screen can only be browsed. The input states are still
                // saved here so held keys are not seen as new presses on later frames.
                if (currentGameState.Equals(GameState.NoMorePoints))
                {
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;
                    return;
                }
                // Falling below the minimum, including right after a purchase, switches to
                // NoMorePoints at this check, and purchase input is no longer read.
                if (PointsInHand >= MinPointsRequiredForPurchase)
                {
                    if ((player1GamePadState.IsButtonDown(Buttons.A) && player1PreviousGamePadState.IsButtonUp(Buttons.A)) ||
                        (newKeyBoardState.IsKeyDown(Keys.A) && previousKeyboardState.IsKeyUp(Keys.A)))
                    {
                        // A fresh A press opens the confirmation only when the selected item's
                        // price is covered; makePurchase checks the price again when the box is
                        // accepted.
                        if (isPurchaseIsPossible())
                        {
                            AudioManager.PlaySound(ScreenManager, "Error");
                            confirmPurchaseMessageBox = new MessageBoxScreen("Confirm purchase?");
                            confirmPurchaseMessageBox.Accepted += ConfirmPurchaseAccepted;
                            confirmPurchaseMessageBox.Cancelled += ConfirmPurchaseMessageBoxCancelled;

                            ScreenManager.AddScreen(confirmPurchaseMessageBox);
                        }
                    }
                }
                else
                {
                    currentGameState = GameState.NoMorePoints;
                }

                // Saved last so the next frame compares against this one.
                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;
            }
        }

        /// <summary>
        /// Decides for each selection code whether the balance covers that item's price, reading
        /// the prices from ScreenManager. Code 21 is never purchasable and Draw marks it sold out;
        /// a code not listed falls through as true. gunPurchaseCompleted is not checked here, so a
        /// second gun can be confirmed, but makePurchase then changes nothing.
        /// </summary>
        private bool isPurchaseIsPossible()
        {
            bool isPossible = true;
            switch (currentlySelectedItem)
            {
                case 11:
                    if (PointsInHand < ScreenManager.PriceLongShot)
                        isPossible = false;
                    break;
                case 21:
                    isPossible = false;
                    break;
                case 31:
                    if (PointsInHand < ScreenManager.PriceMachineGun)
                        isPossible = false;
                    break;
                case 12:
                    if (PointsInHand < ScreenManager.PriceGrenade)
                        isPossible = false;
                    break;
                case 22:
                    if (PointsInHand < ScreenManager.PriceBullets)
                        isPossible = false;
                    break;
            }
            return isPossible;
        }

        void ConfirmPurchaseAccepted(object sender, EventArgs e)
        {
            // Applies the purchase for whichever item is selected at the moment the box is
            // accepted.
            makePurchase();
        }

        void ConfirmPurchaseMessageBoxCancelled(object sender, EventArgs e)
        {
            ScreenManager.RemoveScreen(confirmPurchaseMessageBox);
        }

        /// <summary>
        /// Builds the text shown while Y is held; a selected gun that is not one of the three
        /// checked types shows as Rifle.
        /// </summary>
        private void checkInventory()
        {
            string GunType = "Rifle";
            if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.Sprayer))
                GunType = "Sprayer";
            else if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.MachineGun))
                GunType = "Machine Gun";
            else if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.LongShot))
                GunType = "Long Shot";

            currentInventory = String.Format(InventoryTextTemplate, GunType, ScreenManager.GrenadeCount, ScreenManager.BulletCount, PointsInHand);


        }

        /// <summary>
        /// Moves the highlight frame onto the selected slot and picks the matching message region;
        /// a code not listed leaves both unchanged.
        /// </summary>
        private void highlightItem()
        {
            if (currentlySelectedItem.Equals(11))
            {
                HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(75, 171);
                MessageRect = SprayerGunRect;
            }
            else if (currentlySelectedItem.Equals(21))
            {
                HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(75, 255);
                MessageRect = MachineGunRect;
            }
            else if (currentlySelectedItem.Equals(31))
            {
                HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(75, 338);
                MessageRect = LongShotGunRect;
            }
            else if (currentlySelectedItem.Equals(12))
            {
                HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(755, 172);
                MessageRect = GrenadesRect;
            }
            else if (currentlySelectedItem.Equals(22))
            {
                HighlightedDrawer.Position = TraderJoseShop.Position + new Vector2(755, 257);
                MessageRect = BulletsRect;
            }
        }

        /// <summary>
        /// Each branch checks the balance again before spending, so points are taken only when they
        /// cover the price. A gun replaces ScreenManager.SelectedGun and blocks further gun
        /// purchases on this visit, and Long Shot also sets BulletLife to 600. Each grenade
        /// purchase adds one grenade and each bullet purchase adds 10 bullets. Code 21 has no
        /// branch, so accepting it changes nothing.
        /// </summary>
        private void makePurchase()
        {
            switch (currentlySelectedItem)
            {
                case 11:
                    if (gunPurchaseCompleted.Equals(false) && PointsInHand >= ScreenManager.PriceLongShot)
                    {
                        ScreenManager.SelectedGun = ScreenManager.GunType.LongShot;
                        ScreenManager.BulletLife = 600;
                        PointsInHand -= ScreenManager.PriceLongShot;
                        gunPurchaseCompleted = true;
                    }
                    break;
                case 31:
                    if (gunPurchaseCompleted.Equals(false) && PointsInHand >= ScreenManager.PriceMachineGun)
                    {
                        ScreenManager.SelectedGun = ScreenManager.GunType.MachineGun;
                        PointsInHand -= ScreenManager.PriceMachineGun;
                        gunPurchaseCompleted = true;
                    }
                    break;
                case 12:
                    if (PointsInHand >= ScreenManager.PriceGrenade)
                    {
                        ScreenManager.GrenadeCount += 1;
                        PointsInHand -= ScreenManager.PriceGrenade;
                        grenadesPurchased += 1;
                    }
                    break;
                case 22:
                    if (PointsInHand >= ScreenManager.PriceBullets)
                    {
                        ScreenManager.BulletCount += 10;
                        PointsInHand -= ScreenManager.PriceBullets;
                    }
                    break;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            spriteBatch.Begin();


            // The shop background is stretched over the whole viewport and tinted by
            // TransitionAlpha so it fades with the screen transition.
            spriteBatch.Draw(TraderJoseShop.mSpriteTexture, new Rectangle(0, 0, vp.Width, vp.Height),
                    new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            // Four 288 by 54 strips from the controller-buttons sheet, scaled by 0.65 to about 35
            // pixels tall, are stacked 0, 34, 68 and 108 pixels below y 375, starting at the
            // title-safe left edge.
            spriteBatch.Draw(ControllerButtons.mSpriteTexture,
                            new Vector2(vp.TitleSafeArea.Left, TraderJoseShop.Position.Y + 375),
                            new Rectangle(0, 217, 288, 54),
                            Color.White, 0, Vector2.Zero, 0.65f,
                            SpriteEffects.None, 0);

            spriteBatch.Draw(ControllerButtons.mSpriteTexture,
                            new Vector2(vp.TitleSafeArea.Left, TraderJoseShop.Position.Y + 375 + 34),
                            new Rectangle(0, 271, 288, 54),
                            Color.White, 0, Vector2.Zero, 0.65f,
                            SpriteEffects.None, 0);

            spriteBatch.Draw(ControllerButtons.mSpriteTexture,
                            new Vector2(vp.TitleSafeArea.Left, TraderJoseShop.Position.Y + 375 + 68),
                            new Rectangle(0, 430, 288, 54),
                            Color.White, 0, Vector2.Zero, 0.65f,
                            SpriteEffects.None, 0);

            spriteBatch.Draw(ControllerButtons.mSpriteTexture,
                            new Vector2(vp.TitleSafeArea.Left, TraderJoseShop.Position.Y + 375 + 108),
                            new Rectangle(0, 326, 288, 54),
                            Color.White, 0, Vector2.Zero, 0.65f,
                            SpriteEffects.None, 0);

            // Panel priority: while Y is held the inventory text is shown; otherwise the
            // out-of-points message takes precedence over the selected item's message.
            if (currentGameState.Equals(GameState.NoMorePoints) && !showInventory)
            {

                spriteBatch.Draw(CurrentMessage.mSpriteTexture, new Vector2(370, 400), NoMorePointsRect,
                                Color.White, 0, Vector2.Zero, 1.0f,
                                SpriteEffects.None, 0);
            }
            else if (showInventory)
            {
                spriteBatch.DrawString(spriteFont, currentInventory, TraderJoseShop.Position + new Vector2(370, 400), Color.Yellow);
            }
            else
            {

                spriteBatch.Draw(CurrentMessage.mSpriteTexture, TraderJoseShop.Position + new Vector2(370, 400), MessageRect,
                                Color.White, 0, Vector2.Zero, 1.0f,
                                SpriteEffects.None, 0);
            }

            // The sold-out stamp, tilted 15 degrees, marks slot 21 while purchases are still open.
            if (currentlySelectedItem.Equals(21) && !currentGameState.Equals(GameState.NoMorePoints))
            {
                spriteBatch.Draw(SoldOut.mSpriteTexture,
                    TraderJoseShop.Position + new Vector2(450, 420),
                    null, Color.White, MathHelper.ToRadians(15), Vector2.Zero, 1.0f,
                    SpriteEffects.None, 0);
            }

            // Drawn twice, with the gray offset copy first, so the yellow text sits on a one-pixel
            // shadow.
            spriteBatch.DrawString(spriteFont, "Available Points: " + PointsInHand.ToString(),
                    new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Top) + shadowOffset,
                    Color.LightGray);

            spriteBatch.DrawString(spriteFont, "Available Points: " + PointsInHand.ToString(),
                    new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Top),
                    Color.Yellow);

            HighlightedDrawer.Draw(spriteBatch);
            MachineGun1.Draw(spriteBatch);
            MachineGun2.Draw(spriteBatch);
            MachineGun3.Draw(spriteBatch);

            Grenades.Draw(spriteBatch);
            Bullets.Draw(spriteBatch);
            Belts.Draw(spriteBatch);

            // Drawn last so the title covers the shop while it is up.
            if (showTitleOverlay)
            {
                TZTitleOverlay.Draw(spriteBatch);
            }

            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

        }

        private void moveOnToNextScreen()
        {
            // The local balance is written back first because TotalPoints below reads
            // PointsEarned; StageLevel is set to the fixed value 6.
            ScreenManager.PointsEarned = PointsInHand;

            ScreenManager.LeaderMissionStats.Is2PlayerGame = ScreenManager.Is2PlayerGame;
            ScreenManager.LeaderMissionStats.MissionLevel = (int)ScreenManager.MissionLevel;
            ScreenManager.LeaderMissionStats.PurchasedGunType = (int)ScreenManager.SelectedGun;
            ScreenManager.LeaderMissionStats.TotalGrenadeCount = ScreenManager.GrenadeCount;
            ScreenManager.LeaderMissionStats.TotalBulletCount = ScreenManager.BulletCount;
            ScreenManager.LeaderMissionStats.TotalPoints = ScreenManager.PointsEarned;
            ScreenManager.LeaderMissionStats.StageLevel = 6;

            // The medal needs three or more grenades bought on this visit.
            if (grenadesPurchased >= 3)
            {
                ScreenManager.LeaderMissionStats.Medal32_SmartTrader = true;
            }

            // Hands off through the loading screen to a background screen and the mission
            // objective screen.
            LoadingScreen.Load(ScreenManager, false, new BackgroundScreen(), new MissionObjectiveScreen_GB());
        }
    }

}
