// Stand-in for Vuforia's CameraDevice: the phone's camera as the AR engine drives it; keeps its state only.
namespace Vuforia
{
    /// <summary>
    /// Calls always return true here; Vuforia's SetFocusMode gives false for unsupported modes.
    /// </summary>
    public class CameraDevice
    {
        public enum FocusMode
        {
            FOCUS_MODE_NORMAL,
            FOCUS_MODE_TRIGGERAUTO,
            FOCUS_MODE_CONTINUOUSAUTO,
            FOCUS_MODE_INFINITY,
            FOCUS_MODE_MACRO
        }

        public static CameraDevice Instance { get; } = new CameraDevice();

        public bool IsStarted { get; private set; }
        public FocusMode CurrentFocusMode { get; private set; } = FocusMode.FOCUS_MODE_NORMAL;

        public bool Start()
        {
            IsStarted = true;
            return true;
        }

        public bool Stop()
        {
            IsStarted = false;
            return true;
        }

        public bool SetFocusMode(FocusMode mode)
        {
            CurrentFocusMode = mode;
            return true;
        }
    }
}
