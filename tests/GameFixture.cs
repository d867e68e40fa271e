using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GameStateManagement.Tests
{
    /// <summary>
    /// Runs the real game on one thread of its own (its window and GL context belong to that
    /// thread), stepped frame by frame. Every test of the "Game" collection shares it.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        // RunOneFrame does not read SDL's events, where MonoGame learns of the keyboard and of
        // newly connected pads, so each frame first runs the platform's own event loop.
        static readonly MethodInfo SdlRunLoop = typeof(Game).Assembly
            .GetType("Microsoft.Xna.Framework.SdlGamePlatform")
            .GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo PlatformField = typeof(Game)
            .GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance);

        const BindingFlags AnyField = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;

        public GameStateManagementGame Game { get; private set; }

        public ScreenManager ScreenManager
        {
            get { return Game.Components.OfType<ScreenManager>().First(); }
        }

        public GameFixture()
        {
            thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            // Saves go to a folder of this run, not the user's.
            Environment.SetEnvironmentVariable("GSM_STORAGE_ROOT",
                System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gsm-tests-" + Guid.NewGuid()));
            thread.Start();
            Run(() =>
            {
                Game = new GameStateManagementGame();
                Game.RunOneFrame();
            });
            // The keyboard-fed pads connect once SDL has reported them.
            Step(3);

            // The game starts as a player sees it: the intro plays, then the main menu opens.
            StartScreens = ScreenTypes();
            StepUntil(() => ScreenManager.GetScreens().Last() is MainMenu, 3000);
        }

        /// <summary>
        /// The screens on the stack just after the game started.
        /// </summary>
        public Type[] StartScreens { get; private set; }

        /// <summary>
        /// Puts the game where a player starts a job: pads let go, nobody signed in, the trial,
        /// no storage device chosen and an empty storage folder, and the main menu opened as the
        /// intro opens it.
        /// </summary>
        public void StartAtMainMenu()
        {
            KeyboardGamePads.ClearState(PlayerIndex.One);
            KeyboardGamePads.ClearState(PlayerIndex.Two);
            Run(() =>
            {
                Gamer.SignedInGamers.SignOut(PlayerIndex.One);
                Gamer.SignedInGamers.SignOut(PlayerIndex.Two);
                Guide.IsVisible = false;
                Guide.SimulateTrialMode = true;
                Environment.SetEnvironmentVariable("GSM_STORAGE_ROOT",
                    System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gsm-tests-" + Guid.NewGuid()));
                ScreenManager.StorageDisk = null;
                LoadingScreen.Load(ScreenManager, false, new MainMenu());
            });
            StepUntil(() => ScreenManager.GetScreens().Length == 1 && ScreenManager.GetScreens()[0] is MainMenu);
            Step(2);
        }

        /// <summary>
        /// Holds the buttons and the left stick on the pad for the given frames, then lets go for
        /// one frame.
        /// </summary>
        public void Hold(PlayerIndex player, Buttons buttons, Vector2 leftStick, int frames)
        {
            KeyboardGamePads.SetState(player, buttons, leftStick, Vector2.Zero);
            Step(frames);
            KeyboardGamePads.SetState(player, 0, Vector2.Zero, Vector2.Zero);
            Step(1);
            KeyboardGamePads.ClearState(player);
        }

        /// <summary>
        /// The screen on top of the stack.
        /// </summary>
        public GameScreen Top
        {
            get
            {
                GameScreen top = null;
                Run(() => top = ScreenManager.GetScreens().Last());
                return top;
            }
        }

        /// <summary>
        /// Holds the buttons on the pad until a screen of type T is on top (screens take them only
        /// after a hold), then lets go for a frame; returns that screen.
        /// </summary>
        public T HoldUntilOnTop<T>(PlayerIndex player, Buttons buttons) where T : GameScreen
        {
            T screen = null;
            KeyboardGamePads.SetState(player, buttons, Vector2.Zero, Vector2.Zero);
            try
            {
                StepUntil(() => (screen = ScreenManager.GetScreens().Last() as T) != null, 900);
            }
            finally
            {
                KeyboardGamePads.ClearState(player);
            }
            Step(1);
            return screen;
        }

        /// <summary>
        /// Pulls player one's left stick down, one push a page, as a player turns the main menu.
        /// </summary>
        public void NextPage(int pages)
        {
            for (int i = 0; i < pages; i++)
                Hold(PlayerIndex.One, 0, new Vector2(0, -1), 3);
        }

        /// <summary>
        /// From the main menu's first page, A on page 2 opens the training sheet.
        /// </summary>
        public void OpenTrainingSheet()
        {
            NextPage(1);
            Press(PlayerIndex.One, Buttons.A);
            StepUntil(() => ScreenManager.GetScreens().Last() is TrainingAcademy, 60);
        }

        /// <summary>
        /// A field of an object, private ones too, or a dotted path through fields
        /// ("Agent_One.Position.X"); for code on the game's thread.
        /// </summary>
        public static T Field<T>(object owner, string path)
        {
            foreach (string name in path.Split('.'))
                owner = owner.GetType().GetField(name, AnyField).GetValue(owner);
            return (T)owner;
        }

        /// <summary>
        /// Sets a field of an object, private ones too; for code on the game's thread.
        /// </summary>
        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, AnyField).SetValue(owner, value);
        }

        /// <summary>
        /// Field, read on the game's thread from a test.
        /// </summary>
        public T Read<T>(object owner, string path)
        {
            T value = default(T);
            Run(() => value = Field<T>(owner, path));
            return value;
        }

        /// <summary>
        /// Holds the buttons down on the pad for one frame, then lets them go for another.
        /// </summary>
        public void Press(PlayerIndex player, Buttons buttons)
        {
            KeyboardGamePads.SetState(player, buttons, Vector2.Zero, Vector2.Zero);
            Step(1);
            KeyboardGamePads.SetState(player, 0, Vector2.Zero, Vector2.Zero);
            Step(1);
            KeyboardGamePads.ClearState(player);
        }

        /// <summary>
        /// Runs the action on the game's thread and waits for it; its exception is rethrown here.
        /// Not from code already on that thread (a StepUntil condition): that waits for ever.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("On the game's thread: " + error.Message, error);
        }

        /// <summary>
        /// Runs whole frames (update and draw) of the game, one update each: the time the last
        /// frame took is dropped first, so on a slow machine the fixed time step does not run a
        /// second update under a one-frame press.
        /// </summary>
        public void Step(int frames)
        {
            Run(() =>
            {
                for (int i = 0; i < frames; i++)
                {
                    SdlRunLoop.Invoke(PlatformField.GetValue(Game), null);
                    Game.ResetElapsedTime();
                    Game.RunOneFrame();
                }
            });
        }

        /// <summary>
        /// Runs frames until the condition holds, and fails after the given number of frames.
        /// </summary>
        public void StepUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                bool met = false;
                Run(() => met = condition());
                if (met)
                    return;
                Step(1);
            }
            Assert.Fail("The condition was not met within " + maxFrames + " frames.");
        }

        /// <summary>
        /// Removes every screen and puts the given ones on the stack, the last on top.
        /// </summary>
        public void Show(params GameScreen[] screens)
        {
            Run(() =>
            {
                foreach (GameScreen screen in ScreenManager.GetScreens())
                    ScreenManager.RemoveScreen(screen);
                foreach (GameScreen screen in screens)
                    ScreenManager.AddScreen(screen);
            });
        }

        /// <summary>
        /// The types of the screens on the stack, bottom first.
        /// </summary>
        public Type[] ScreenTypes()
        {
            Type[] types = null;
            Run(() => types = ScreenManager.GetScreens().Select(s => s.GetType()).ToArray());
            return types;
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            work.CompleteAdding();
            thread.Join();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
