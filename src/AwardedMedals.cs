/*
 * Shows a sheet of earned medals. Every slot the player has not earned yet is covered with a
 * locked image, and a chapter-name banner appears for a limited time. LoadContent loads the
 * textures and fixes the sheet's position once from the viewport. Update watches game time until
 * the banner's display time has passed. Draw layers four things in order: a fading background, the
 * full medal sheet, a locked overlay per missing medal (in two-player games only when neither
 * player has it), and then the banner. Pressing B on any of the four gamepads leaves the screen.
 */
using System; 
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
 
namespace GameStateManagement
{
		/// <summary>
		/// Screen managed by ScreenManager. It reads the medal flags in LeaderMissionStats and
		/// SubordinateMissionStats but never changes them, so what it shows depends only on that
		/// shared state at draw time.
		/// </summary>
		internal class AwardedMedals : GameScreen
		{
				/// <summary>
				/// Sprite over the ChapterNames texture. Draw shows only one 100-pixel-high strip
				/// of it.
				/// </summary>
				private Sprite Header;
				/// <summary>
				/// Starts false and becomes true once; nothing here resets it. After that, Update
				/// stops checking time and Draw stops drawing the banner.
				/// </summary>
				private bool timeToRemoveChapterName;
				/// <summary>
				/// Whole-second game time at which the timer started. Zero means "not started yet".
				/// </summary>
				private int entryTime = 0;
				/// <summary>
				/// Latest whole-second game time, compared against entryTime.
				/// </summary>
				private int elapsedSeconds2;
				/// <summary>
				/// Background image that holds every medal. Its Position is the origin that all the
				/// offset fields below are added to.
				/// </summary>
				private Sprite MedalSheet;
				/// <summary>
				/// Overlay texture drawn over unearned slots. Its own Position is never used; each
				/// overlay is placed at MedalSheet.Position plus a slot offset.
				/// </summary>
				private Sprite LockedMedals;
				/// <summary>
				/// Content manager owned by this screen. Everything it loads is released together
				/// in UnloadContent.
				/// </summary>
				private ContentManager content;
				private SpriteBatch spriteBatch;
				private Texture2D backgroundTexture;
				/// <summary>
				/// Copy of the viewport taken in LoadContent. Later viewport changes do not move
				/// the sheet or the header.
				/// </summary>
				private Viewport vp;
				/// <summary>
				/// Top-left corners of the twenty slots, relative to the sheet's top-left, in a
				/// five-column by four-row grid. The x values are 13, 151, 290, 425 and 561. The y
				/// values are about 5, 136, 270 and 400.
				/// </summary>
				private Vector2 offsetMedal11_MOH = new Vector2(13, 5);
				private Vector2 offsetMedal12_TotalWipeOut = new Vector2(13 + 138, 5);
				private Vector2 offsetMedal13_FlyingBully = new Vector2(290, 5);
				private Vector2 offsetMedal14_Terminator = new Vector2(425, 5);
				private Vector2 offsetMedal15_Eliminator = new Vector2(561, 5);
				private Vector2 offsetMedal21_SharpShooter = new Vector2(13, 138);
				/// <summary>
				/// The y values in a row are not all equal: 138 in the first column and 136 in the
				/// others, and 268 for BullsEye. Moving one of them shifts only that overlay.
				/// </summary>
				private Vector2 offsetMedal22_Strategists = new Vector2(13 + 138, 136);
				private Vector2 offsetMedal23_IRuleTheRoads = new Vector2(290, 136);
				private Vector2 offsetMedal24_SurgicalStrikes = new Vector2(425, 136);
				private Vector2 offsetMedal25_SmartTrader = new Vector2(561, 136);
				private Vector2 offsetMedal31_AceCombatant = new Vector2(13, 270);
				private Vector2 offsetMedal32_ElusiveCombatant = new Vector2(13 + 138, 270);
				private Vector2 offsetMedal33_BullsEye = new Vector2(290, 268);
				private Vector2 offsetMedal34_Competitor = new Vector2(425, 270);
				private Vector2 offsetMedal35_GrenadeExpert = new Vector2(561, 270);
				private Vector2 offsetMedal41_Perseverance = new Vector2(13, 400);
				private Vector2 offsetMedal42_WellTrained = new Vector2(13 + 138, 400);
				private Vector2 offsetMedal43_SuperStar = new Vector2(290, 400);
				private Vector2 offsetMedal44_TeamPlayer = new Vector2(425, 400);
				private Vector2 offsetMedal45_PillarOfStength = new Vector2(561, 400);
				// Constructor
				public AwardedMedals()
				{
						// Both fades last half a second. During the fades, TransitionAlpha changes
						// and Draw uses it to tint the background.
						this.TransitionOnTime = System.TimeSpan.FromSeconds(0.5);
						this.TransitionOffTime = System.TimeSpan.FromSeconds(0.5);
				}

				// Load graphics content for the game
				public override void LoadContent()
				{
						// A manager is created only on the first load, so reloading the screen
						// reuses the existing one.
						if (content == null)
								content = new ContentManager(ScreenManager.Game.Services, "Content");

						// The SpriteBatch belongs to ScreenManager and is shared. This screen uses
						// it but never disposes it.
						spriteBatch = ScreenManager.SpriteBatch;
						// The viewport must be read before the centering maths below, which uses
						// its width and height.
						vp = ScreenManager.GraphicsDevice.Viewport;

						MedalSheet = new Sprite();
						MedalSheet.Scale = 1.0f;
						MedalSheet.LoadContent(this.content, "AwardedMedals");
						// Centers the sheet using integer division. For example, a 1280x720
						// viewport and a 700x540 texture give (290, 90), and every slot offset is
						// added to that point.
						MedalSheet.Position = new Vector2((vp.Width - MedalSheet.mSpriteTexture.Width) / 2, (vp.Height - MedalSheet.mSpriteTexture.Height) / 2);

						LockedMedals = new Sprite();
						LockedMedals.Scale = 1.0f;
						// No position is set here because each overlay is placed at draw time.
						LockedMedals.LoadContent(this.content, "LockedMedals");

						Header = new Sprite();
						Header.Scale = 1.0f;
						Header.LoadContent(this.content, "ChapterNames");
						// x centers the full texture width. y is (vp.Height - 100) / 2, which
						// centers a 100-pixel band: for a 720-high viewport that is 310, the same
						// height as the strip Draw cuts from this texture.
						Header.Position = new Vector2((vp.Width - Header.mSpriteTexture.Width) / 2, (vp.Height - 100) / 2);



						// Loaded through the same manager, so UnloadContent releases it along with
						// the sprites.
						backgroundTexture = content.Load<Texture2D>("background");
				}


				/// Unloads the content for the game.
				public override void UnloadContent()
				{
						// Releases every asset this manager loaded. Draw must not run after this,
						// because the textures it uses would be gone.
						content.Unload();
				}

				// Any gamepad pressing B closes the screen.
				public override void HandleInput(InputState input)
				{
						// input is only checked for null. The button test reads the gamepads
						// directly.
						if (input == null)
								throw new ArgumentNullException("input");

						// Checks each of the four pads, so B on any connected controller closes
						// the screen, not just the active player's.
						for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
						{
								GamePadState currentState = GamePad.GetState(i);
								if (currentState.IsButtonDown(Buttons.B) || GamePad.GetState(i).IsButtonDown(Buttons.B))
								{
										// Starts the exit transition, which runs over
										// TransitionOffTime.
										ExitScreen();
								}
						}

				}


				/// Updates the screen.
				public override void Update(GameTime gameTime, bool otherScreenHasFocus,
										 bool coveredByOtherScreen)
				{
						// Always passes false for coveredByOtherScreen, so the base class is never
						// told that this screen is covered, whatever the caller reports.
						base.Update(gameTime, otherScreenHasFocus, false);
						if (!this.timeToRemoveChapterName)
						{
								// Zero marks "not started", so the first update stores the start
								// time. If the game is still within its first second, entryTime
								// stays 0 and is set again each frame until the truncated time
								// reaches 1.
								if (entryTime == 0)
								{
										entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
								}
								// The cast truncates, so the timer only moves in whole seconds.
								elapsedSeconds2 = (int)gameTime.TotalGameTime.TotalSeconds;
								// Uses a strict greater-than. For example, with entryTime 12 and
								// ChapterNameDisplayTime 3, seconds 12 to 15 keep the banner
								// (difference up to 3), and at 16 the difference is 4, so the flag
								// is set.
								if (elapsedSeconds2 - entryTime > this.ScreenManager.ChapterNameDisplayTime)
								{
										this.timeToRemoveChapterName = true;
								}
						}
				}


				/// Draws the medal sheet, covering medals not yet earned.
				public override void Draw(GameTime gameTime)
				{


						// Destination rectangle that stretches the background over the whole
						// stored viewport, whatever the texture's size.
						Rectangle fullscreen = new Rectangle(0, 0, vp.Width, vp.Height);
						// TransitionAlpha is used as an equal red, green and blue value, so the
						// background is darkened rather than made see-through.
						byte fade = TransitionAlpha;
						ScreenManager.GraphicsDevice.Clear(Color.Black);
						this.spriteBatch.Begin();
						// With fade at 0 the background is black on the black clear. It brightens
						// to its full colors as fade approaches 255.
						this.spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));
						// Drawn untinted after the background. The default Begin draws in call
						// order, so the sheet covers the background and the overlays below cover
						// the sheet.
						this.MedalSheet.Draw(this.spriteBatch);

						// In a two-player game a slot stays visible if either player has earned
						// it. An overlay is drawn only when both flags are false.
						if (ScreenManager.Is2PlayerGame)
						{
								// Each overlay uses LockedMedals.Size as its source rectangle,
								// with no rotation, a zero origin and scale 1, so its top-left
								// sits exactly at the slot corner.
								if (!ScreenManager.LeaderMissionStats.Medal11_MOH && !ScreenManager.SubordinateMissionStats.Medal11_MOH)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal11_MOH, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal12_TotalWipeOut && !ScreenManager.SubordinateMissionStats.Medal12_TotalWipeOut)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal12_TotalWipeOut, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal13_FlyingBully && !ScreenManager.SubordinateMissionStats.Medal13_FlyingBully)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal13_FlyingBully, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal14_Terminator && !ScreenManager.SubordinateMissionStats.Medal14_Terminator)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal14_Terminator, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								// Flags and slots are paired by the word after the underscore, not
								// by the number. Medal21_Eliminator covers the
								// offsetMedal15_Eliminator slot, and the following pairs shift the
								// same way, so changing one side needs a matching change on the
								// other.
								if (!ScreenManager.LeaderMissionStats.Medal21_Eliminator && !ScreenManager.SubordinateMissionStats.Medal21_Eliminator)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal15_Eliminator, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal22_SharpShooter && !ScreenManager.SubordinateMissionStats.Medal22_SharpShooter)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal21_SharpShooter, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal23_Strategists && !ScreenManager.SubordinateMissionStats.Medal23_Strategists)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal22_Strategists, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal24_IRuleTheRoads && !ScreenManager.SubordinateMissionStats.Medal24_IRuleTheRoads)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal23_IRuleTheRoads, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal31_SurgicalStrikes && !ScreenManager.SubordinateMissionStats.Medal31_SurgicalStrikes)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal24_SurgicalStrikes, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal32_SmartTrader && !ScreenManager.SubordinateMissionStats.Medal32_SmartTrader)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal25_SmartTrader, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal33_AceCombatant && !ScreenManager.SubordinateMissionStats.Medal33_AceCombatant)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal31_AceCombatant, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal34_ElusiveCombatant && !ScreenManager.SubordinateMissionStats.Medal34_ElusiveCombatant)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal32_ElusiveCombatant, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal41_BullsEye && !ScreenManager.SubordinateMissionStats.Medal41_BullsEye)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal33_BullsEye, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal42_Competitor && !ScreenManager.SubordinateMissionStats.Medal42_Competitor)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal34_Competitor, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal43_GrenadeExpert && !ScreenManager.SubordinateMissionStats.Medal43_GrenadeExpert)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal35_GrenadeExpert, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal44_Perseverance && !ScreenManager.SubordinateMissionStats.Medal44_Perseverance)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal41_Perseverance, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal51_WellTrained && !ScreenManager.SubordinateMissionStats.Medal51_WellTrained)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal42_WellTrained, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal52_SuperStar && !ScreenManager.SubordinateMissionStats.Medal52_SuperStar)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal43_SuperStar, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal53_TeamPlayer && !ScreenManager.SubordinateMissionStats.Medal53_TeamPlayer)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal44_TeamPlayer, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal54_PillarOfStength && !ScreenManager.SubordinateMissionStats.Medal54_PillarOfStength)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal45_PillarOfStength, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
						}
						else
						{

								// In a single-player game only the leader's flags decide which
								// slots are covered, using the same flag-to-slot pairs as the
								// two-player branch.
								if (!ScreenManager.LeaderMissionStats.Medal11_MOH)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal11_MOH, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal12_TotalWipeOut)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal12_TotalWipeOut, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal13_FlyingBully)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal13_FlyingBully, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal14_Terminator)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal14_Terminator, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal21_Eliminator)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal15_Eliminator, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal22_SharpShooter)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal21_SharpShooter, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal23_Strategists)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal22_Strategists, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal24_IRuleTheRoads)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal23_IRuleTheRoads, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal31_SurgicalStrikes)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal24_SurgicalStrikes, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal32_SmartTrader)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal25_SmartTrader, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal33_AceCombatant)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal31_AceCombatant, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal34_ElusiveCombatant)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal32_ElusiveCombatant, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal41_BullsEye)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal33_BullsEye, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal42_Competitor)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal34_Competitor, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal43_GrenadeExpert)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal35_GrenadeExpert, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal44_Perseverance)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal41_Perseverance, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal51_WellTrained)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal42_WellTrained, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal52_SuperStar)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal43_SuperStar, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal53_TeamPlayer)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal44_TeamPlayer, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
								if (!ScreenManager.LeaderMissionStats.Medal54_PillarOfStength)
								{
										this.spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal45_PillarOfStength, new Rectangle?(LockedMedals.Size), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}

								// The banner is drawn last, on top of the sheet and overlays, and
								// only in this single-player branch. It stops appearing once
								// Update sets timeToRemoveChapterName.
								if (!this.timeToRemoveChapterName)
								{
										// Cuts a 1000x100 strip starting at row 301 of the
										// ChapterNames texture, drawn untinted at the Header
										// position computed in LoadContent.
										this.spriteBatch.Draw(this.Header.mSpriteTexture, this.Header.Position, new Rectangle?(new Rectangle(0, 301, 1000, 100)), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
								}
						}
						// Ends the batch so everything queued above is actually drawn. Every Begin
						// in this method is matched by this single End.
						this.spriteBatch.End();



				}
		}
}
