/*
 * Makes a head transform under a spell projectile swing back and forth along the direction to the
 * projectile's target while facing it. Start builds an endlessly looping tween, and OnDestroy
 * kills it.
 */
using CombatSystem;
using CombatSystem.Core;
using DG.Tweening;
using UnityEngine;

public class JackHeadAttachingScript : MonoBehaviour
{
    [SerializeField] float moveDistance = 0.8f;
    [SerializeField] float duration = 0.25f;
    [SerializeField] Transform headTransform;
    Tween tween;
    void Start()
    {
        ISpellProjectile projectile = GetComponentInParent<ISpellProjectile>();
        if (projectile != null)
        {
            Vector3 direct;
            Vector3 originPosition = headTransform.localPosition;
            // Sweeps value from -0.8 to 0.8 over 0.25 s by default, then Yoyo reverses it, and -1
            // repeats forever.
            tween = DOVirtual.Float(-moveDistance, moveDistance, duration, (value) =>
            {
                // If the head or target is gone or dead, the frame is skipped and the head keeps
                // its last pose.
                if (headTransform == null
                || projectile.Target == null
                || projectile.Target.IsDead)
                {
                    return;
                }
                direct = projectile.Target.Position - headTransform.position;
                // Offsets from the position captured once at Start, so the motion never
                // accumulates drift.
                headTransform.localPosition = originPosition + (direct.normalized * value);
                headTransform.rotation = Quaternion.Euler(0, GameHelper.Angle(direct), 0);
            }).SetLoops(-1, LoopType.Yoyo);
        }
    }
    private void OnDestroy()
    {
        // Kills the looping tween so its callback stops once this object is destroyed.
        tween?.Kill();
    }
}
