using UnityEngine;
using DG.Tweening;

public class HandTutAnim : MonoBehaviour
{
    [SerializeField] Vector3 offset;
    [SerializeField] float duration;
    void OnEnable()
    {
        Vector3 originPos = transform.localPosition;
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
