// Stand-in for Vuforia's DigitalEyewearBehaviour: the eyewear settings component on the AR camera; src switches
// DigitalEyewearBehaviour.Instance.enabled. A scene holding the AR camera must give it one.
using UnityEngine;

namespace Vuforia
{
    public class DigitalEyewearBehaviour : MonoBehaviour
    {
        static DigitalEyewearBehaviour instance;

        public static DigitalEyewearBehaviour Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<DigitalEyewearBehaviour>();
                }
                return instance;
            }
        }

        void Awake()
        {
            instance = this;
        }
    }
}
