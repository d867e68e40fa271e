/*
 * Loads the XACT audio engine, wave bank and sound bank, then primes six long-running cues by
 * playing and immediately pausing each one. PlayMusic later resumes a cue chosen by name, but only
 * when session music is enabled, and PauseMusic pauses it again. PlaySound fires a separate cue
 * from the bank for each call when session sounds are enabled. LoadContent must run first, because
 * every other method uses these cues or the bank.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace GameStateManagement
{
	public static class AudioManager
	{
		public static AudioEngine audioEngine;
		public static WaveBank waveBank;
		public static SoundBank soundBank;
		/// <summary>
		/// Null until LoadContent runs.
		/// </summary>
		public static Cue MainMusic = null, Action1Music = null, Action2Music = null, ClimaxMusic = null, EngineSound = null, CopterSound = null;
		/// <summary>
		/// Changed only by the "Copter" cases in PlayMusic and PauseMusic.
		/// </summary>
		public static bool IsCopterSoundPlaying = false;
		public static bool IsAudioManagerInitialized = false;

		public static void LoadContent()
		{
			audioEngine = new AudioEngine(@"Content\Audio\SpaceShipAudio.xgs");
			waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
			soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");
			
			MainMusic = soundBank.GetCue("MainMusic");
			// Playing and then pausing leaves the cue ready, so later calls can Resume it.
			MainMusic.Play();
			MainMusic.Pause();
			Action1Music = soundBank.GetCue("Action1");
			Action1Music.Play();
			Action1Music.Pause();
			Action2Music = soundBank.GetCue("Action2");
			Action2Music.Play();
			Action2Music.Pause();
			ClimaxMusic = soundBank.GetCue("Climax");
			ClimaxMusic.Play();
			ClimaxMusic.Pause();
			EngineSound = soundBank.GetCue("engine_2");
			EngineSound.Play();
			EngineSound.Pause();
			CopterSound = soundBank.GetCue("Copter");
			CopterSound.Play();
			CopterSound.Pause();
		}

		public static void PlayMusic(ScreenManager ScreenManager, string music)
		{
			if (ScreenManager.SessionParameters.gameMusicEnabled)
			{
				// An unmatched name does nothing.
				switch (music)
				{
					case "MainMusic": MainMusic.Resume(); break;
					case "Action1": Action1Music.Resume(); break;
					case "Action2": Action2Music.Resume(); break;
					case "Climax": ClimaxMusic.Resume(); break;
					case "engine_2": EngineSound.Resume(); break;
					case "Copter": IsCopterSoundPlaying = true; CopterSound.Resume(); break;
				}
			}
		}

		public static void PauseMusic(string music)
		{
			switch (music)
			{
				case "Copter": IsCopterSoundPlaying = false; CopterSound.Pause(); break;
			}
		}

		public static void PlaySound(ScreenManager ScreenManager, string sound)
		{
			if (ScreenManager.SessionParameters.gameSoundsEnabled)
			{
				// Each call starts its own cue, so the same sound can overlap itself.
				soundBank.PlayCue(sound);
			}
		}

		public static void PauseAnyMusicThatMayBeOn()
		{
			MainMusic.Pause();
			Action1Music.Pause();
			Action2Music.Pause();
			ClimaxMusic.Pause();
			EngineSound.Pause();
			CopterSound.Pause();
		}
	}
}
