/*
 * Moves the hand back and forth forever, yoyo, between its start and start plus offset, on
 * unscaled time. The motion restarts on enable and is killed on disable, and killing it snaps the
 * hand back to its start.
 */
using UnityEngine;
using DG.Tweening;

public class HandTutAnim : MonoBehaviour
{
    [SerializeField] Vector3 offset;
    [SerializeField] float duration;
    void OnEnable() => Anim();

    // (Re)starts the pointing motion from where the hand stands now.
    public void Anim()
    {
        Vector3 originPos = transform.localPosition;
        DOTween.Kill(this);
        // Killing the old tween runs its OnKill, which moved the hand to the old origin, so the
        // captured position is put back here.
        transform.localPosition = originPos;
        var des = originPos + offset;
        transform.DOLocalMove(des, duration).SetLoops(-1, LoopType.Yoyo).OnKill(() =>
        {
            transform.localPosition = originPos;
        })
        .SetUpdate(true)
        .SetTarget(this);
    }
    void OnDisable()
    {
        DOTween.Kill(this);
    }
}
