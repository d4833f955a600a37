// Stand-in for Vuforia's WireframeBehaviour (draws a target's wireframe); src only switches .enabled.
using UnityEngine;

namespace Vuforia
{
    public class WireframeBehaviour : MonoBehaviour
    {
    }
}
