// Stand-in for NGUI's UISpriteAnimation: its settings and playing state only (there is no atlas to take frame names from).
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public string namePrefix = "";
    public bool loop = true;
    public bool snap = true;

    bool mActive = true;

    public bool isPlaying { get { return mActive && enabled; } }

    public void Play() { mActive = true; }
    public void Pause() { mActive = false; }
    public void ResetToBeginning() { mActive = true; }
}
