/*
 * Fade-in transition: alpha drops to 0 at once, then tweens to 1 over animationDuration after
 * delay seconds, and only then reports finished. The defaults give 3 s hidden, then a 0.3 s fade.
 */
using System;
using deVoid.UIFramework;
using DG.Tweening;
using UnityEngine;

public class UIAnimationFadeIn : ATransitionComponent
{
    [SerializeField] private CanvasGroup canvasGroup;
    
    [SerializeField] private float animationDuration = 0.3f;
    
    [SerializeField] private float delay = 3f;

    public override void Animate(Transform target, Action callWhenFinished)
    {
        canvasGroup.alpha = 0;
        
        canvasGroup.DOFade(1, animationDuration).SetDelay(delay).OnComplete((()=>
        {
            callWhenFinished?.Invoke();
        }));
    }
}
