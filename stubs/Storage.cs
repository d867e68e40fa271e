// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage on the Xbox 360: the storage device is a
// folder on this machine. Its root is named by the GSM_STORAGE_ROOT environment variable, or is
// "GameStateManagement/Storage" under the user's local application data; each title's container is
// a folder inside it, where the game writes its own files.

#region Using Statements

using System;
using System.IO;

#endregion

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// A storage device backed by a root folder. The folder is made when the device is chosen, and
    /// the device counts as connected while the folder is there.
    /// </summary>
    public sealed class StorageDevice
    {
        #region Fields

        /// <summary>
        /// The environment variable that names the root folder of the device.
        /// </summary>
        public const string RootVariable = "GSM_STORAGE_ROOT";

        readonly string rootPath;

        #endregion

        #region Initialization

        /// <summary>
        /// Makes a device on the folder named by GSM_STORAGE_ROOT, or on the default folder when
        /// the variable is unset or empty.
        /// </summary>
        internal StorageDevice()
        {
            rootPath = Environment.GetEnvironmentVariable(RootVariable);

            if (string.IsNullOrEmpty(rootPath))
                rootPath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                                              Environment.SpecialFolderOption.Create),
                    "GameStateManagement", "Storage");

            Directory.CreateDirectory(rootPath);
        }

        #endregion

        #region Properties and Methods

        /// <summary>
        /// True while the root folder exists; removing it is the same as pulling the device out.
        /// </summary>
        public bool IsConnected
        {
            get { return Directory.Exists(rootPath); }
        }

        /// <summary>
        /// Opens the container of the given title, a folder under the root made if missing.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string containerPath = System.IO.Path.Combine(rootPath, titleName);
            Directory.CreateDirectory(containerPath);

            return new StorageContainer(containerPath);
        }

        #endregion
    }

    /// <summary>
    /// An open container: the folder in which a title keeps its files.
    /// </summary>
    public sealed class StorageContainer : IDisposable
    {
        #region Initialization

        internal StorageContainer(string path)
        {
            Path = path;
        }

        #endregion

        #region Properties and Methods

        /// <summary>
        /// The full path of the container's folder.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Closes the container. The files the game wrote are already in the folder, so there is
        /// nothing left to commit.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
