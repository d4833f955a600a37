/*
 * Plain settings record for how one UI window is shown.
 */
using UnityEngine;

public class WindowData
{
    public bool isStartWindow;
    public UIWindowType windowType;
    public UIWindowShowMode showMode;
    public UIWindowColliderMode colliderMode;
}
