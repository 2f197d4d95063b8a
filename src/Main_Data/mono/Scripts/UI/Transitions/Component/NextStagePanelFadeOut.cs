/*
 * Transition step that fades the set canvas group to zero opacity over fadeDuration seconds, then
 * invokes the finish callback if one was given.
 */
using System;
using DG.Tweening;
using UnityEngine;
using deVoid.UIFramework;

public class NextStagePanelFadeOut : ATransitionComponent {
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] float fadeDuration = 0.5f;
    public override void Animate(Transform target, Action callWhenFinished) {
        canvasGroup.DOFade(0.0f, fadeDuration).OnComplete(() => {
            callWhenFinished?.Invoke();
        });
    }
}
