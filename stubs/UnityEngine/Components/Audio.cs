// Stand-in for UnityEngine's AudioSource and AudioClip: play state only, no sound (engine stand-in, see DESIGN.md).
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    // No time model: a started clip counts as playing until Stop or Pause (the game's non-one-shot sounds all loop).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        private bool playing;

        public bool isPlaying
        {
            get { return playing && clip != null; }
        }

        public void Play()
        {
            playing = clip != null;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
