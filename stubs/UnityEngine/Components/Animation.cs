// Stand-in for UnityEngine's Animation, AnimationClip and Animator: play state only, nothing moves (engine stand-in, see DESIGN.md).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    // A started clip counts as playing for its length (nothing moves).
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        private string playingName;
        private float endTime;

        public bool isPlaying
        {
            get { return playingName != null && Time.time < endTime; }
        }

        public bool Play()
        {
            if (clip == null) return false;
            playingName = clip.name;
            endTime = Time.time + clip.length;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && playingName == name;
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
