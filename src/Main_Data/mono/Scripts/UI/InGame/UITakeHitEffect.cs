/*
 * Flashes a blood-screen image that starts fully transparent. Each call fades it to half opacity
 * and then back to zero, and calls made while a flash is playing are ignored.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UITakeHitEffect : MonoBehaviour
{
    [SerializeField] private Image bloodScreen;
    
    private Sequence playVfxSequence;
    
    private void Awake()
    {
        bloodScreen.color = new Color(1,1,1,0);
    }

    public void ActiveVfx()
    {
        if (playVfxSequence != null && playVfxSequence.IsActive() && playVfxSequence.IsPlaying())
        {
            return;
        }

        playVfxSequence = DOTween.Sequence();

        playVfxSequence.Append(bloodScreen.DOFade(0.5f, 0.25f));
        playVfxSequence.Append(bloodScreen.DOFade(0,0.25f).SetDelay(0.25f));
    }
}
