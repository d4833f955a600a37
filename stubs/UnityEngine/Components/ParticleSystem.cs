// Stand-in for UnityEngine's ParticleSystem and ParticleSystemRenderer: settings and play state, no particles (engine stand-in, see DESIGN.md).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float startSize = 1f;
        public float startSpeed = 5f;
        private bool playing;
        private bool shapeEnabled = true;
        private float shapeRadius = 1f;
        private Vector3 shapeBox = Vector3.one;

        // Like Unity's module structs: a copy still reads and writes its system.
        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.shapeEnabled; }
                set { system.shapeEnabled = value; }
            }

            public float radius
            {
                get { return system.shapeRadius; }
                set { system.shapeRadius = value; }
            }

            public Vector3 box
            {
                get { return system.shapeBox; }
                set { system.shapeBox = value; }
            }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = true;
        }

        public void Stop(bool withChildren = true)
        {
            // There are no particles to let finish, so stopping only clears the flag; Unity's
            // default Stop ends emission and lets live particles run out.
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = false;
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float lengthScale = 2f;
        public float velocityScale;
    }
}
