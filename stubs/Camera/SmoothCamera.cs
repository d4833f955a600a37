// Stand-in for the smoothed device-motion camera controller on the AR camera; src only switches .enabled.
using UnityEngine;

public class SmoothCamera : MonoBehaviour
{
}
