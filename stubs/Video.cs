// Stand-in for XNA's video playback (Video, VideoPlayer), which MonoGame on DesktopGL lacks. No
// frames are decoded: a loaded video is its size and one blank frame, the placeholder for the
// missing footage, and the player shows that frame while it plays.
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public class Video
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        internal Texture2D Frame;

        internal Video(GraphicsDevice device, int width, int height)
        {
            Width = width;
            Height = height;
            Frame = new Texture2D(device, width, height);
            Frame.SetData(new Color[width * height]);
        }
    }

    /// <summary>
    /// Reads video.xnb, which holds the video's width and height.
    /// </summary>
    public class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            var graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            int width = input.ReadInt32();
            return new Video(graphics.GraphicsDevice, width, input.ReadInt32());
        }
    }

    public class VideoPlayer
    {
        Video video;

        public bool IsLooped { get; set; }
        public MediaState State { get; private set; } = MediaState.Stopped;

        public void Play(Video video)
        {
            this.video = video;
            State = MediaState.Playing;
        }

        public void Stop()
        {
            State = MediaState.Stopped;
        }

        public Texture2D GetTexture()
        {
            return State == MediaState.Stopped ? null : video.Frame;
        }
    }
}
