// Stand-in for the gyroscope camera controller on the AR camera (a device-sensor script); src only switches .enabled.
using UnityEngine;

public class GyroController : MonoBehaviour
{
}
