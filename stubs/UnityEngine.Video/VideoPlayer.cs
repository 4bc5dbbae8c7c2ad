// Stand-in for the Unity engine's VideoPlayer: shows nothing. Prepare completes at once, and a started
// video reaches its end (loopPointReached) in the frame after Play.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private static readonly List<VideoPlayer> playing = new List<VideoPlayer>();
        private int playFrame;

        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;

        public bool isPlaying { get; private set; }

        public void Prepare() => prepareCompleted?.Invoke(this);

        public void Play()
        {
            isPlaying = true;
            playFrame = Time.frameCount;
            if (!playing.Contains(this))
                playing.Add(this);
        }

        public void Stop()
        {
            isPlaying = false;
            playing.Remove(this);
        }

        // Called by EngineHost once a frame: videos started in an earlier frame end.
        internal static void EndVideos()
        {
            foreach (VideoPlayer player in playing.ToArray())
            {
                if (player.playFrame >= Time.frameCount)
                    continue;
                player.Stop();
                if (!player.destroyed)
                    EngineHost.Guard(() => player.loopPointReached?.Invoke(player));
            }
        }

        internal static void Reset() => playing.Clear();
    }
}
