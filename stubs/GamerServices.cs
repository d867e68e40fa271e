// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices on the Xbox 360 (the avatar types
// are in Avatars.cs): local sign-in on the connected controllers, gamer profiles and presence, the
// Guide's trial flag, storage device selector, marketplace and message calls, and the
// GamerServicesComponent. Nothing here talks to a network.

#region Using Statements

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    #region Guide

    /// <summary>
    /// The Guide's calls. Each completes at once; after a sign-in, marketplace or message call the
    /// Guide stays visible, taking the pads' input, until every pad is let go (KeyboardGamePads).
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// The licence the game runs under; true, unpaid, unless a test sets it false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>
        /// True while the game is an unpaid trial.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// True from a sign-in, marketplace or message call until the pads are all let go.
        /// </summary>
        public static bool IsVisible { get; internal set; }

        /// <summary>
        /// Signs in local gamers, one per pane: first a connected controller with nobody signed
        /// in that holds a button (the player who asked), then the lowest-numbered free ones.
        /// Local gamers count as signed in to Live, so onlineOnly changes nothing.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four && paneCount > 0; index++)
                {
                    GamePadState state = GamePad.GetState(index);
                    if (state.IsConnected && Gamer.SignedInGamers[index] == null &&
                        (pass == 1 || state.Buttons != new GamePadButtons(0)))
                    {
                        Gamer.SignedInGamers.SignIn(index);
                        paneCount--;
                    }
                }
            }

            IsVisible = true;
        }

        /// <summary>
        /// Chooses the storage device at once; the result is already completed.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            TaskCompletionSource<StorageDevice> selection = new TaskCompletionSource<StorageDevice>(state);
            selection.SetResult(new StorageDevice());

            if (callback != null)
                callback(selection.Task);

            return selection.Task;
        }

        /// <summary>
        /// The device chosen by BeginShowStorageDeviceSelector.
        /// </summary>
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        /// <summary>
        /// Nothing can be bought here: the game stays a trial, and a line says so.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace for " + player + ": nothing bought, the game stays a trial.");
            IsVisible = true;
        }

        /// <summary>
        /// Writes the message to standard output instead of sending it.
        /// </summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("Message from " + player + ": " + text);
            IsVisible = true;
        }
    }

    #endregion

    #region Gamers

    /// <summary>
    /// A gamer, and the list of those signed in on this machine.
    /// </summary>
    public abstract class Gamer
    {
        /// <summary>
        /// The gamers signed in, indexed by PlayerIndex.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get; internal set; } = new SignedInGamerCollection();

        GamerProfile profile;

        /// <summary>
        /// The gamer's name.
        /// </summary>
        public string Gamertag { get; protected set; }

        /// <summary>
        /// The gamer's profile, made on first request.
        /// </summary>
        public GamerProfile GetProfile()
        {
            if (profile == null)
                profile = new GamerProfile(GamerServicesComponent.CurrentGame.GraphicsDevice);

            return profile;
        }
    }

    /// <summary>
    /// A local gamer signed in on a controller.
    /// </summary>
    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Gamertag = "Player " + playerIndex;
            Presence = new GamerPresence();
            Privileges = new GamerPrivileges();
            Avatar = new AvatarDescription();
        }

        /// <summary>
        /// The controller the gamer signed in on.
        /// </summary>
        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>
        /// Local gamers count as signed in to Live, so the brag and purchase paths run.
        /// </summary>
        public bool IsSignedInToLive
        {
            get { return true; }
        }

        public GamerPrivileges Privileges { get; private set; }

        public GamerPresence Presence { get; private set; }

        public AvatarDescription Avatar { get; private set; }
    }

    /// <summary>
    /// The signed-in gamers in order of PlayerIndex. Indexed by an int it gives the n-th of them;
    /// indexed by a PlayerIndex it gives that controller's gamer, or null.
    /// </summary>
    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in Items)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }

                return null;
            }
        }

        /// <summary>
        /// Signs a gamer in on the controller, keeping the list in PlayerIndex order. Guide.ShowSignIn
        /// uses it, and tests may call it directly.
        /// </summary>
        internal SignedInGamer SignIn(PlayerIndex index)
        {
            SignedInGamer gamer = new SignedInGamer(index);

            int position = 0;
            while (position < Items.Count && Items[position].PlayerIndex < index)
                position++;

            Items.Insert(position, gamer);
            return gamer;
        }

        /// <summary>
        /// Signs out the gamer on the controller, if any (for tests: XNA has no such call).
        /// </summary>
        internal void SignOut(PlayerIndex index)
        {
            SignedInGamer gamer = this[index];
            if (gamer != null)
                Items.Remove(gamer);
        }
    }

    /// <summary>
    /// A gamer's profile: only the picture is used.
    /// </summary>
    public sealed class GamerProfile
    {
        internal GamerProfile(GraphicsDevice graphicsDevice)
        {
            Color[] pixels = new Color[64 * 64];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = Color.Gray;

            GamerPicture = new Texture2D(graphicsDevice, 64, 64);
            GamerPicture.SetData(pixels);
        }

        /// <summary>
        /// A blank 64x64 picture of one flat colour.
        /// </summary>
        public Texture2D GamerPicture { get; private set; }
    }

    /// <summary>
    /// What a gamer's friends would see the gamer doing.
    /// </summary>
    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }

        public int PresenceValue { get; set; }
    }

    /// <summary>
    /// The presence modes the game names; it also casts numbers to this type.
    /// </summary>
    public enum GamerPresenceMode
    {
        AshesActionVersusMode,
        Level,
        Multiplayer,
        OnARoll,
        SinglePlayer,
        Stage,
        TimeAttack,
        VersusScore,
        WaitingForPlayers,
    }

    /// <summary>
    /// What a gamer may do.
    /// </summary>
    public sealed class GamerPrivileges
    {
        /// <summary>
        /// True, so the purchase path runs (and leaves the game a trial).
        /// </summary>
        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }

    #endregion

    #region GamerServicesComponent

    /// <summary>
    /// The platform component the game adds first: a new game starts with nobody signed in, and
    /// each update first feeds the keyboard-driven controllers.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        /// <summary>
        /// The game whose graphics device makes the gamer pictures.
        /// </summary>
        internal static Game CurrentGame;

        public GamerServicesComponent(Game game)
            : base(game)
        {
            CurrentGame = game;
            Gamer.SignedInGamers = new SignedInGamerCollection();
        }

        public override void Update(GameTime gameTime)
        {
            Microsoft.Xna.Framework.Input.KeyboardGamePads.Update();

            base.Update(gameTime);
        }
    }

    #endregion
}
