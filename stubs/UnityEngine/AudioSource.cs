// Stand-in for Unity's UnityEngine.AudioSource: it plays nothing but keeps the state of playback.
// A playing clip advances in real (unscaled) time, as audio ignores Time.timeScale; a clip with a
// length that does not loop stops at its end, a looping one wraps, and a clip of length 0 plays
// until Stop. One-shots are counted and the last one is kept for tests.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private float volumeValue = 1f;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        [field: System.NonSerialized] public bool isPlaying { get; private set; }
        /// <summary>Playback position in seconds; set while stopped, it is where Play starts.</summary>
        [field: System.NonSerialized] public float time { get; set; }
        public float volume { get => volumeValue; set => volumeValue = Mathf.Clamp01(value); }

        [field: System.NonSerialized] public AudioClip LastOneShot { get; private set; }
        [field: System.NonSerialized] public float LastOneShotVolume { get; private set; }
        [field: System.NonSerialized] public int OneShotCount { get; private set; }

        /// <summary>Restarts a playing source from the beginning; a stopped one starts at time.</summary>
        public void Play()
        {
            if (isPlaying) time = 0f;
            isPlaying = clip != null;
        }

        /// <summary>Stopping a playing source rewinds it; a stopped source keeps its position.</summary>
        public void Stop()
        {
            if (isPlaying) time = 0f;
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            LastOneShot = clip;
            LastOneShotVolume = volumeScale;
            OneShotCount++;
        }

        private void Update()
        {
            if (!isPlaying || clip == null || clip.length <= 0f) return;
            time += Time.unscaledDeltaTime;
            if (time < clip.length) return;
            if (loop)
            {
                time %= clip.length;
            }
            else
            {
                time = 0f;
                isPlaying = false;
            }
        }
    }
}
