// Stand-in for Unity's AudioSource: clip, volume and the play state are kept so they read back;
// nothing is heard. A non-looping clip with a known length stops playing when that time has passed
// (audio time runs unscaled). A source with a clip starts playing when it is enabled, as playOnAwake asks.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool playing, paused;
        private float startedAt, pausedAt;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>Seconds into the clip.</summary>
        public float time => !playing ? 0 : System.Math.Max(0, (paused ? pausedAt : Time.unscaledTime) - startedAt);

        public bool isPlaying
        {
            get
            {
                if (!playing || paused || clip == null || !isActiveAndEnabled) return false;
                if (!loop && clip.length > 0 && time >= clip.length) playing = false;
                return playing;
            }
        }

        public void Play() { playing = true; paused = false; startedAt = Time.unscaledTime; }
        /// <summary>Plays from delay seconds from now (isPlaying is true from the call).</summary>
        public void PlayDelayed(float delay) { Play(); startedAt += delay; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.unscaledTime; } }
        public void UnPause() { if (paused) { paused = false; startedAt += Time.unscaledTime - pausedAt; } }

        private void OnEnable() { if (playOnAwake && clip != null) Play(); }
        private void OnDisable() { playing = false; paused = false; }
    }
}
