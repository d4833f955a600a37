// Stand-in for UnityEngine's Animation, AnimationClip and Animator: play state only, nothing moves (engine stand-in, see DESIGN.md).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    // No time model: a started clip counts as playing until Stop.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        private string playingName;

        public bool isPlaying
        {
            get { return playingName != null; }
        }

        public bool Play()
        {
            if (clip == null) return false;
            playingName = clip.name;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return playingName != null && playingName == name;
        }

        public void Stop()
        {
            playingName = null;
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
    }
}
