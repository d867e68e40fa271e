// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Media.VideoPlayer and Video, which MonoGame's
// DesktopGL build does not implement (both throw NotImplementedException there): a Video is read
// from its .xnb in the form MonoGame's content pipeline writes, and the player plays nothing;
// while it "plays", its frame is a blank (black) picture of the video's size.

#region Using Statements
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// A video from the content; only its size is kept, since nothing is played.
    /// </summary>
    public sealed class Video
    {
        /// <summary>
        /// The width of the video, in pixels.
        /// </summary>
        public int Width { get; internal set; }

        /// <summary>
        /// The height of the video, in pixels.
        /// </summary>
        public int Height { get; internal set; }

        /// <summary>
        /// The device the video's frames are made on.
        /// </summary>
        internal GraphicsDevice GraphicsDevice;
    }

    /// <summary>
    /// Reads a Video .xnb, in place of MonoGame's reader of the same name.
    /// </summary>
    class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            Video video = new Video();
            input.ReadObject<string>();     // the video file, never played
            input.ReadObject<int>();        // duration in milliseconds
            video.Width = input.ReadObject<int>();
            video.Height = input.ReadObject<int>();
            input.ReadObject<float>();      // frames per second
            input.ReadObject<int>();        // soundtrack type
            video.GraphicsDevice = ((IGraphicsDeviceService)input.ContentManager.ServiceProvider
                .GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            return video;
        }
    }

    /// <summary>
    /// Plays a video: here it only keeps the state, and gives a blank frame while playing.
    /// </summary>
    public sealed class VideoPlayer : IDisposable
    {
        #region Fields

        Texture2D frame;

        #endregion

        #region Initialization

        /// <summary>
        /// Makes the content manager read videos with the reader above, under the reader name
        /// the pipeline writes. A player is made before its video is loaded (IntroScreen makes it
        /// with the screen), and this is done for each game, as a game's Dispose forgets it.
        /// </summary>
        public VideoPlayer()
        {
            ContentTypeReaderManager.AddTypeCreator("Microsoft.Xna.Framework.Content.VideoReader", () => new VideoReader());
        }

        #endregion

        #region Properties

        /// <summary>
        /// Whether the player is playing or stopped.
        /// </summary>
        public MediaState State { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Starts "playing" the video: its frame is a black picture of its size.
        /// </summary>
        public void Play(Video video)
        {
            if (frame == null)
            {
                frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
                Color[] pixels = new Color[video.Width * video.Height];
                Array.Fill(pixels, Color.Black);
                frame.SetData(pixels);
            }

            State = MediaState.Playing;
        }

        /// <summary>
        /// Stops playing.
        /// </summary>
        public void Stop()
        {
            State = MediaState.Stopped;
        }

        /// <summary>
        /// The current frame of the video.
        /// </summary>
        public Texture2D GetTexture()
        {
            return frame;
        }

        /// <summary>
        /// Releases the frame.
        /// </summary>
        public void Dispose()
        {
            if (frame != null)
                frame.Dispose();
        }

        #endregion
    }
}
