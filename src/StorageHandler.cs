/*
 * Reads, writes and deletes per-player save files as XML in the "Kapture" storage container of an
 * XNA storage device. Each file name is the signed-in gamer's gamertag for the given controller
 * plus a fixed suffix: _CurrentMissionStats.sav for the leader, _SubordinateMissionStats.sav for a
 * subordinate, and _Profile.sav for the profile. Every method first returns quietly if the device
 * is null or disconnected, and wraps its work in a catch that discards exceptions, so callers are
 * never told of a failure. Each call opens and disposes its own container, so no state is shared
 * between calls.
 */
#region Using Statements

using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using static GameStateManagement.ScreenManager;
using Microsoft.Xna.Framework.GamerServices;

#endregion

namespace GameStateManagement
{
    public class StorageHandler
    {
        #region Resume/Save Game Stats

        /// <summary>
        /// Resume from a saved game.
        /// </summary>
        public static PlayerMissionStats ResumeSavedMission(StorageDevice device, PlayerIndex currentController, ref bool savedGameFound, bool isLeaderProfile)
        {
            // The type's default value is what the caller gets when no file exists or reading
            // fails.
            PlayerMissionStats resumedMissionStats = default(PlayerMissionStats);

            #region Resume Saved Game

            try
            {
                // An early return here leaves savedGameFound exactly as the caller passed it in.
                if (device == null || !device.IsConnected)
                    return resumedMissionStats;

                // Open the storage container.
                using (StorageContainer container = device.OpenContainer("Kapture"))
                {
                    try
                    {
                        string profileFilename = "";
                        // The flag picks the file: a leader with gamertag "Ace" reads
                        // "Ace_CurrentMissionStats.sav" under container.Path, while a subordinate
                        // reads "Ace_SubordinateMissionStats.sav".
                        if (isLeaderProfile)
                            profileFilename = Path.Combine(container.Path, Gamer.SignedInGamers[currentController].Gamertag + "_CurrentMissionStats.sav");
                        else
                            profileFilename = Path.Combine(container.Path, Gamer.SignedInGamers[currentController].Gamertag + "_SubordinateMissionStats.sav");
                            
                        // savedGameFound is set to true before the file is parsed. If
                        // deserializing then fails, the catch below resets it to false.
                        if (!File.Exists(profileFilename))
                            return resumedMissionStats;
                        else
                            savedGameFound = true;

                        // Open the file.
                        using (FileStream fileStream = File.Open(profileFilename, FileMode.OpenOrCreate, FileAccess.Read))
                        {
                            // Read the data from the file.
                            XmlSerializer serializer = new XmlSerializer(typeof(PlayerMissionStats));

                            // The XML must match the shape that the save methods below write for
                            // PlayerMissionStats, or Deserialize throws.
                            resumedMissionStats = (PlayerMissionStats)serializer.Deserialize(fileStream);
                            fileStream.Close();
                        }
                    }
                    catch(Exception exp)
                    {
                        // The rethrown exception is swallowed by the outer catch. As a result, the
                        // caller receives the default value with savedGameFound false rather than
                        // an exception.
                        savedGameFound = false;
                        // Pass the exception along.
                        throw exp;
                    }       
                }
            }
            catch (Exception)
            {
            }

            #endregion

            // This is reached on success, on a missing file and after any caught failure.
            return resumedMissionStats;
        }

        /// <summary>
        /// Saves the current game.
        /// </summary>
        public static void SaveCurrentGameStats(StorageDevice device, PlayerIndex currentController, PlayerMissionStats missionStats)
        {
            #region Save Game

            try
            {
                if (device == null || !device.IsConnected)
                    return;

                // Open the storage container.
                using (StorageContainer container = device.OpenContainer("Kapture"))
                {
                    try
                    {
                        // This always writes the leader file, which ResumeSavedMission reads when
                        // isLeaderProfile is true.
                        string profileFilename = Path.Combine(container.Path, Gamer.SignedInGamers[currentController].Gamertag + "_CurrentMissionStats.sav");

                        // OpenOrCreate does not truncate an existing file. Deleting first keeps a
                        // shorter new document from leaving trailing bytes of an older, longer
                        // one, which would break the XML on the next read.
                        if (File.Exists(profileFilename))
                            File.Delete(profileFilename);
                        
                        // Open the file.
                        FileStream fileStream = File.Open(profileFilename, FileMode.OpenOrCreate);

                        // Write the data to the file.
                        XmlSerializer serializer = new XmlSerializer(typeof(PlayerMissionStats));
                        
                        // Any serialization or I/O error is dropped by the empty catch, so a
                        // failed save is indistinguishable from a successful one.
                        serializer.Serialize(fileStream, missionStats);
                        fileStream.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            #endregion
        }

        /// <summary>
        /// Saves the current subordinate game.
        /// </summary>
        public static void SaveSubordinateGameStats(StorageDevice device, PlayerIndex currentController, PlayerMissionStats missionStats)
        {
            #region Save Game

            try
            {
                if (device == null || !device.IsConnected)
                    return;

                // Open the storage container.
                using (StorageContainer container = device.OpenContainer("Kapture"))
                {
                    try
                    {
                        // This writes the subordinate file, which ResumeSavedMission reads when
                        // isLeaderProfile is false. The write steps are the same as in
                        // SaveCurrentGameStats.
                        string profileFilename = Path.Combine(container.Path, Gamer.SignedInGamers[currentController].Gamertag + "_SubordinateMissionStats.sav");

                        // The old file is deleted first for the same reason as in
                        // SaveCurrentGameStats: OpenOrCreate would otherwise keep stale trailing
                        // bytes.
                        if (File.Exists(profileFilename))
                            File.Delete(profileFilename);
                        
                        // Open the file.
                        FileStream fileStream = File.Open(profileFilename, FileMode.OpenOrCreate);

                        // Write the data to the file.
                        XmlSerializer serializer = new XmlSerializer(typeof(PlayerMissionStats));
                        
                        serializer.Serialize(fileStream, missionStats);
                        fileStream.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            #endregion
        }


        /// <summary>
        /// Deletes the saved stats of the current mission.
        /// </summary>
        public static void DeleteCurrentMissionGameStats(StorageDevice device, PlayerIndex currentController, bool isLeaderProfile)
        {
            #region Delete Game

            try
            {
                if (device == null || !device.IsConnected)
                    return;

                // Open the storage container.
                using (StorageContainer container = device.OpenContainer("Kapture"))
                {
                    try
                    {
                        string profileFilename = "";
                        // The same flag-to-file mapping as ResumeSavedMission, so a delete removes
                        // exactly the file that a resume with the same flag would read.
                        if (isLeaderProfile)
                            profileFilename = Path.Combine(container.Path, Gamer.SignedInGamers[currentController].Gamertag + "_CurrentMissionStats.sav");
                        else
                            profileFilename = Path.Combine(container.Path, Gamer.SignedInGamers[currentController].Gamertag + "_SubordinateMissionStats.sav");
    
                        // A missing file is not an error; the method simply does nothing.
                        if (File.Exists(profileFilename))
                            File.Delete(profileFilename);
                        
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Stores the player's profile as XML in the gamertag's _Profile.sav file. It uses the same
        /// device check, delete-then-write steps and silent error handling as the mission-stat
        /// saves.
        /// </summary>
        public static void SavePlayerProfile(StorageDevice device, PlayerIndex currentController, PlayerProfile playerProfile)
        {
            #region Save Game

            try
            {
                if (device == null || !device.IsConnected)
                    return;

                // Open the storage container.
                using (StorageContainer container = device.OpenContainer("Kapture"))
                {
                    try
                    {
                        // The profile file name carries no leader or subordinate suffix, so each
                        // gamertag has a single profile file.
                        string profileFilename = Path.Combine(container.Path, Gamer.SignedInGamers[currentController].Gamertag + "_Profile.sav");

                        if (File.Exists(profileFilename))
                            File.Delete(profileFilename);
                        
                        // Open the file.
                        FileStream fileStream = File.Open(profileFilename, FileMode.OpenOrCreate);

                        // Write the data to the file.
                        XmlSerializer serializer = new XmlSerializer(typeof(PlayerProfile));
                        
                        // The serializer is built for PlayerProfile, so a reader must deserialize
                        // this file with that type.
                        serializer.Serialize(fileStream, playerProfile);
                        fileStream.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            #endregion
        }
    }
}
