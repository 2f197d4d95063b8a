/*
 * Moves the joystick handle back to anchored position zero on release, using a DOTween tween with
 * the set ease and duration. A new press kills that tween so it no longer moves the handle while
 * the user drags.
 */
using UnityEngine;
using DG.Tweening;
using ScriptableObjectArchitecture;

public class JoystickHandleJellyFeedBack : JoystickHelper
{
    [SerializeField] private RectTransform joystickHandle;
    [SerializeField] private Ease animationEase;
    [SerializeField] private float animationDuration;
    
    private Tween currentTween;

    public override void OnJoyStickPointerDown()
    {
        if(currentTween != null)
        {
            currentTween.Kill();
        }
    }

    public override void OnJoyStickPointerUp()
    {
        currentTween = DOTweenModuleUI.DOAnchorPos(joystickHandle, Vector2.zero, animationDuration)
            .SetEase(animationEase)
            .OnComplete(() => joystickHandle.anchoredPosition = Vector2.zero);
    }
}
