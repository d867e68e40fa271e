#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages and information. A (or Enter/Space) accepts,
    /// B (or Escape) cancels, and the box then closes itself. The same box
    /// may be added again later, and a handler may remove it first.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        public string message;

        /// <summary>
        /// 0 for a question (A = OK, B = Cancel), 1 for an information box (A = OK).
        /// </summary>
        public int questionOrInformation;

        Color messageColor;

        #endregion

        #region Events

        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor for a question in white.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, Color.White, 0)
        {
        }


        /// <summary>
        /// Constructor lets the caller pick the text colour and whether the box
        /// is a question (0) or an information box (1).
        /// </summary>
        public MessageBoxScreen(string message, Color messageColor, int questionOrInformation)
        {
            this.message = message;
            this.messageColor = messageColor;
            this.questionOrInformation = questionOrInformation;

            IsPopup = true;

            // Closing at once keeps the box off the stack before anyone adds it again.
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.Zero;
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.IsNewButtonPress(Buttons.A) ||
                input.IsNewKeyPress(Keys.Enter) || input.IsNewKeyPress(Keys.Space))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, EventArgs.Empty);

                ExitScreen();
            }
            else if (input.IsNewButtonPress(Buttons.B) || input.IsNewKeyPress(Keys.Escape))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);

                ExitScreen();
            }
        }


        #endregion

        #region Draw


        /// <summary>
        /// Draws the message box over the dimmed screens beneath it.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            string prompt = (questionOrInformation == 1) ? "A = OK" : "A = OK, B = Cancel";

            // Center the message text and the prompt in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;
            Vector2 promptPosition = new Vector2((viewportSize.X - font.MeasureString(prompt).X) / 2,
                                                 textPosition.Y + textSize.Y + font.LineSpacing);

            // Fade the popup alpha during transitions.
            Color color = messageColor * (TransitionAlpha / 255f);

            spriteBatch.Begin();
            spriteBatch.DrawString(font, message, textPosition, color);
            spriteBatch.DrawString(font, prompt, promptPosition, color);
            spriteBatch.End();
        }


        #endregion
    }
}
