/*
 * Lists fifteen triggers numbered 0 to 14; hover, press, activate and select each have plain, True
 * and False variants.
 */
namespace AnimationOrTween {

    public enum Trigger {
        None = 0,
        OnClick = 1,
        OnHover = 2,
        OnPress = 3,
        OnHoverTrue = 4,
        OnHoverFalse = 5,
        OnPressTrue = 6,
        OnPressFalse = 7,
        OnActivate = 8,
        OnActivateTrue = 9,
        OnActivateFalse = 10,
        OnDoubleClick = 11,
        OnSelect = 12,
        OnSelectTrue = 13,
        OnSelectFalse = 14,
    }
}
