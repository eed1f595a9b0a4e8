// Stand-in for the Unity engine's sound device: an AudioSource plays a one-shot clip for the
// clip's length; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        AudioClip playing;
        float playingUntil;

        public bool isPlaying
        {
            get { return playing != null && Time.unscaledTime < playingUntil; }
        }

        /// <summary>The clip playing now, or null.</summary>
        public AudioClip clip
        {
            get { return isPlaying ? playing : null; }
        }

        public void PlayOneShot(AudioClip clip)
        {
            playing = clip;
            playingUntil = Time.unscaledTime + clip.length;
        }

        public void Stop()
        {
            playing = null;
        }
    }
}
