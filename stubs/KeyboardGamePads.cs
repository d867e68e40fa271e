// Stand-in for the Xbox 360 controllers of players one and two, on a machine that has none: two
// virtual game controllers made with SDL's virtual joystick, in the SDL library MonoGame loads,
// so that GamePad.GetState reports them as PlayerIndex.One and Two; each frame they are fed from
// the keyboard (or from a test's SetState), and read as released while the Guide is visible.
// None of these keys is one the game reads itself.
//
//                  Player one                       Player two
//   Left stick     E S D F  (up left down right)    P L ; '  (up left down right)
//   Right stick    U H J K  (up left down right)    Home Delete End PageDown  (up left down right)
//   D-pad          F1 F2 F3 F4  (up down left right) F5 F6 F7 F8  (up down left right)
//   A B X Y        1 2 3 4                          7 8 9 0
//   Back, Start    5 6                              - =
//   LB, RB         Q T                              O [
//   LT, RT         Z G                              . /

#region Using Statements
using System;
using System.Runtime.InteropServices;
#endregion

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Two virtual game controllers fed from the keyboard. Update is called once per frame,
    /// before anything reads the pads; the first call attaches the controllers, which MonoGame
    /// opens at its next SDL event poll, i.e. from the next frame on (Game.Run polls each frame;
    /// Game.RunOneFrame never does).
    /// </summary>
    public static class KeyboardGamePads
    {
        #region SDL

        /// <summary>
        /// The name under which MonoGame loads SDL on Linux; the same loaded library is used.
        /// </summary>
        const string Sdl = "libSDL2-2.0.so.0";

        /// <summary>
        /// SDL_VirtualJoystickDesc of SDL 2.24 and later.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            public ushort Version;
            public ushort Type;
            public ushort AxisCount;
            public ushort ButtonCount;
            public ushort HatCount;
            public ushort VendorId;
            public ushort ProductId;
            public ushort Padding;
            public uint ButtonMask;
            public uint AxisMask;
            public IntPtr Name;
            public IntPtr UserData;
            public IntPtr Update;
            public IntPtr SetPlayerIndex;
            public IntPtr Rumble;
            public IntPtr RumbleTriggers;
            public IntPtr SetLED;
            public IntPtr SendEffect;
        }

        const ushort VirtualJoystickDescVersion = 1;
        const ushort JoystickTypeGameController = 1;
        const int AxisCount = 6;    // SDL_GameControllerAxis: LeftX, LeftY, RightX, RightY, TriggerLeft, TriggerRight

        [DllImport(Sdl)]
        static extern int SDL_JoystickAttachVirtualEx(ref VirtualJoystickDesc desc);

        [DllImport(Sdl)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(Sdl)]
        static extern int SDL_JoystickInstanceID(IntPtr joystick);

        [DllImport(Sdl)]
        static extern IntPtr SDL_JoystickFromInstanceID(int instanceId);

        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        [DllImport(Sdl)]
        static extern void SDL_JoystickUpdate();

        #endregion

        #region Fields

        /// <summary>
        /// The pad's buttons in SDL_GameControllerButton order.
        /// </summary>
        static readonly Buttons[] PadButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        /// <summary>
        /// Each player's keys for the buttons and the triggers.
        /// </summary>
        static readonly (Keys Key, Buttons Button)[][] ButtonKeys =
        {
            new[]
            {
                (Keys.D1, Buttons.A), (Keys.D2, Buttons.B), (Keys.D3, Buttons.X), (Keys.D4, Buttons.Y),
                (Keys.D5, Buttons.Back), (Keys.D6, Buttons.Start),
                (Keys.Q, Buttons.LeftShoulder), (Keys.T, Buttons.RightShoulder),
                (Keys.Z, Buttons.LeftTrigger), (Keys.G, Buttons.RightTrigger),
                (Keys.F1, Buttons.DPadUp), (Keys.F2, Buttons.DPadDown), (Keys.F3, Buttons.DPadLeft), (Keys.F4, Buttons.DPadRight)
            },
            new[]
            {
                (Keys.D7, Buttons.A), (Keys.D8, Buttons.B), (Keys.D9, Buttons.X), (Keys.D0, Buttons.Y),
                (Keys.OemMinus, Buttons.Back), (Keys.OemPlus, Buttons.Start),
                (Keys.O, Buttons.LeftShoulder), (Keys.OemOpenBrackets, Buttons.RightShoulder),
                (Keys.OemPeriod, Buttons.LeftTrigger), (Keys.OemQuestion, Buttons.RightTrigger),
                (Keys.F5, Buttons.DPadUp), (Keys.F6, Buttons.DPadDown), (Keys.F7, Buttons.DPadLeft), (Keys.F8, Buttons.DPadRight)
            }
        };

        /// <summary>
        /// Each player's keys for the left stick, then the right stick: up, left, down, right.
        /// </summary>
        static readonly Keys[][] StickKeys =
        {
            new[] { Keys.E, Keys.S, Keys.D, Keys.F, Keys.U, Keys.H, Keys.J, Keys.K },
            new[] { Keys.P, Keys.L, Keys.OemSemicolon, Keys.OemQuotes, Keys.Home, Keys.Delete, Keys.End, Keys.PageDown }
        };

        static readonly IntPtr[] joysticks = new IntPtr[2];

        /// <summary>
        /// Player one's controller, by which Update finds whether the controllers are attached.
        /// </summary>
        static int firstInstanceId = -1;

        // A test's state for a pad, which replaces its keyboard input while set.
        static readonly bool[] isSet = new bool[2];
        static readonly Buttons[] setButtons = new Buttons[2];
        static readonly Vector2[] setLeftStick = new Vector2[2];
        static readonly Vector2[] setRightStick = new Vector2[2];

        #endregion

        #region Update

        /// <summary>
        /// Attaches the two controllers on the first call; then sets their buttons and sticks
        /// from the keyboard (or a test's state), so that the pads read this frame show them.
        /// </summary>
        public static void Update()
        {
            // The first call attaches them, and so does the first call in a new game, since the
            // last game's SDL_Quit took them away.
            if (SDL_JoystickFromInstanceID(firstInstanceId) == IntPtr.Zero)
                Attach();

            KeyboardState keyboard = Keyboard.GetState();
            Buttons[] buttons = new Buttons[joysticks.Length];
            Vector2[] leftStick = new Vector2[joysticks.Length];
            Vector2[] rightStick = new Vector2[joysticks.Length];
            bool anyHeld = false;

            for (int i = 0; i < joysticks.Length; i++)
            {
                if (isSet[i])
                {
                    buttons[i] = setButtons[i];
                    leftStick[i] = setLeftStick[i];
                    rightStick[i] = setRightStick[i];
                }
                else
                {
                    foreach ((Keys key, Buttons button) in ButtonKeys[i])
                    {
                        if (keyboard.IsKeyDown(key))
                            buttons[i] |= button;
                    }

                    leftStick[i] = Stick(keyboard, StickKeys[i], 0);
                    rightStick[i] = Stick(keyboard, StickKeys[i], 4);
                }

                anyHeld |= buttons[i] != 0 || leftStick[i] != Vector2.Zero || rightStick[i] != Vector2.Zero;
            }

            // While the Guide is visible it takes the input, so the pads read as released; it
            // closes once everything is let go.
            if (GamerServices.Guide.IsVisible && !anyHeld)
                GamerServices.Guide.IsVisible = false;

            for (int i = 0; i < joysticks.Length; i++)
            {
                if (GamerServices.Guide.IsVisible)
                    Send(joysticks[i], 0, Vector2.Zero, Vector2.Zero);
                else
                    Send(joysticks[i], buttons[i], leftStick[i], rightStick[i]);
            }

            // Applies the new values now rather than at the next event poll.
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Holds a pad's buttons (the triggers as LeftTrigger/RightTrigger) and sticks until
        /// ClearState or another SetState; meanwhile its keys are ignored. Applied by Update.
        /// </summary>
        public static void SetState(PlayerIndex player, Buttons buttons, Vector2 leftStick, Vector2 rightStick)
        {
            isSet[(int)player] = true;
            setButtons[(int)player] = buttons;
            setLeftStick[(int)player] = leftStick;
            setRightStick[(int)player] = rightStick;
        }

        /// <summary>
        /// Gives a pad back to its keys.
        /// </summary>
        public static void ClearState(PlayerIndex player)
        {
            isSet[(int)player] = false;
        }

        /// <summary>
        /// Attaches the two virtual controllers: player one's first, so that it is PlayerIndex.One.
        /// </summary>
        static void Attach()
        {
            for (int i = 0; i < joysticks.Length; i++)
            {
                VirtualJoystickDesc desc = new VirtualJoystickDesc();
                desc.Version = VirtualJoystickDescVersion;
                desc.Type = JoystickTypeGameController;
                desc.AxisCount = AxisCount;
                desc.ButtonCount = (ushort)PadButtons.Length;
                desc.ButtonMask = (1u << PadButtons.Length) - 1;
                desc.AxisMask = (1u << AxisCount) - 1;
                desc.Name = Marshal.StringToHGlobalAnsi("Keyboard pad " + (i + 1));

                joysticks[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtualEx(ref desc));
                Marshal.FreeHGlobal(desc.Name);
            }

            firstInstanceId = SDL_JoystickInstanceID(joysticks[0]);
        }

        /// <summary>
        /// A stick's position from its four keys (up, left, down, right) starting at first.
        /// </summary>
        static Vector2 Stick(KeyboardState keyboard, Keys[] keys, int first)
        {
            Vector2 stick = Vector2.Zero;
            if (keyboard.IsKeyDown(keys[first])) stick.Y += 1;
            if (keyboard.IsKeyDown(keys[first + 1])) stick.X -= 1;
            if (keyboard.IsKeyDown(keys[first + 2])) stick.Y -= 1;
            if (keyboard.IsKeyDown(keys[first + 3])) stick.X += 1;
            return stick;
        }

        /// <summary>
        /// Sets a virtual controller's buttons and axes. SDL's stick Y points down, XNA's up;
        /// a trigger's axis rests at its minimum.
        /// </summary>
        static void Send(IntPtr joystick, Buttons buttons, Vector2 leftStick, Vector2 rightStick)
        {
            for (int b = 0; b < PadButtons.Length; b++)
                SDL_JoystickSetVirtualButton(joystick, b, (byte)((buttons & PadButtons[b]) != 0 ? 1 : 0));

            SDL_JoystickSetVirtualAxis(joystick, 0, (short)(leftStick.X * short.MaxValue));
            SDL_JoystickSetVirtualAxis(joystick, 1, (short)(-leftStick.Y * short.MaxValue));
            SDL_JoystickSetVirtualAxis(joystick, 2, (short)(rightStick.X * short.MaxValue));
            SDL_JoystickSetVirtualAxis(joystick, 3, (short)(-rightStick.Y * short.MaxValue));
            SDL_JoystickSetVirtualAxis(joystick, 4, (buttons & Buttons.LeftTrigger) != 0 ? short.MaxValue : short.MinValue);
            SDL_JoystickSetVirtualAxis(joystick, 5, (buttons & Buttons.RightTrigger) != 0 ? short.MaxValue : short.MinValue);
        }

        #endregion
    }
}
