// Stand-in for Thinksquirrel's CameraShake (ThinksquirrelSoftware.Utilities): keeps the shake state, one shake a frame;
// the camera itself is not moved.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ThinksquirrelSoftware.Utilities
{
    public class CameraShake : MonoBehaviour
    {
        static readonly List<CameraShake> instances = new List<CameraShake>();

        // Shakes left on this camera.
        public int shakeCount { get; private set; }

        public static bool isShaking
        {
            get { return instances.Exists(c => c != null && c.shakeCount > 0); }
        }

        public static void Shake(int numberOfShakes, Vector3 shakeAmount, Vector3 rotationAmount, float distance,
            float speed, float decay, float guiShakeModifier, bool multiplyByTimeScale)
        {
            foreach (CameraShake c in instances.ToArray())
            {
                if (c != null && c.isActiveAndEnabled)
                {
                    bool running = c.shakeCount > 0;
                    c.shakeCount = Mathf.Max(c.shakeCount, numberOfShakes);
                    if (!running)
                    {
                        c.StartCoroutine(c.Shaking());
                    }
                }
            }
        }

        IEnumerator Shaking()
        {
            while (shakeCount > 0)
            {
                yield return null;
                shakeCount--;
            }
        }

        protected void OnEnable()
        {
            instances.Add(this);
        }

        protected void OnDisable()
        {
            instances.Remove(this);
            shakeCount = 0;
        }
    }
}
