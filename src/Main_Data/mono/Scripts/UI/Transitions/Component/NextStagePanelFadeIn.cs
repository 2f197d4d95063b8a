/*
 * Transition step that fades the set canvas group to full opacity over fadeDuration seconds, then
 * invokes the finish callback if one was given.
 */
using DG.Tweening;
using System;
using UnityEngine;
using deVoid.UIFramework;

public class NextStagePanelFadeIn : ATransitionComponent
{
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] float fadeDuration = 0.5f;
    public override void Animate(Transform target, Action callWhenFinished) {
        canvasGroup.DOFade(1.0f, fadeDuration).OnComplete(() => {
            callWhenFinished?.Invoke();
        });
    }
}
