/*
 * Window animation contract: enter and quit take completion callbacks; reset takes none.
 */
using UnityEngine;

//动效
interface IWindowAnimation
{
    void EnterAnimation( EventDelegate.Callback onComplete );
    void QuitAnimation(  EventDelegate.Callback onComplete );
    void ResetAnimation();
}
