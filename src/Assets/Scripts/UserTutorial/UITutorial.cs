/*
 * Drives the tutorial overlay: mask panels keyed by E_TutMask, feature callouts that share one
 * clickable background, a highlight circle, a pointing hand and several effect objects. Callers
 * show and place the pieces one at a time. ResetAll hides every piece and returns the hand to zero
 * rotation. The hand has two modes: a looping DOTween move kept in handTw, which HideHand stops,
 * and a tap animation through handAnim.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using DG.Tweening;

public class UITutorial : MonoBehaviour
{
    /// <summary>
    /// Panels are looked up by mask, and every method that takes a mask ignores one that has no
    /// entry.
    /// </summary>
    public SerializedDictionary<E_TutMask, PartTutorialUi> dicTuts;
    public Button bgr;

    public GameObject campaignFeatureTut; //feature tut
    public GameObject heroIconFeatureTut;

    public GameObject adventureFeatureTut;
    public RectTransform circleHighlight;
    public GameObject hand;
    public HandTutAnim handAnim;
    public Sprite icnHero;
    public Sprite icnCampaign;
    public Sprite icnAdventure;
    public GameObject vfxSmallCircle; //circle mid
    public GameObject vfxBigCircle; //circle big
    public ParticleSystem vfxSquare; //vfx square
    public Button btnSkip;

    /// <summary>
    /// Holds the running hand move. Each MoveHand kills it before starting a new one, so moves
    /// never stack.
    /// </summary>
    Tween handTw;
    public void ShowTut(E_TutMask tutMask, Vector3 pos, string text, Vector2 size, bool activeGlow = false, float a = 0.8f, bool isSHowTxt = true)
    {
        if (dicTuts.ContainsKey(tutMask))
        {
            dicTuts[tutMask].Show(pos, text, size, activeGlow, a, isSHowTxt);
        }
    }
    public void ShowTut(E_TutMask tutMask, Vector3 pos, string text, Vector2 size, Sprite spr, bool activeGlow = false)
    {
        if (dicTuts.ContainsKey(tutMask))
        {
            dicTuts[tutMask].Show(pos, text, size, spr, activeGlow);
        }
    }

    public void HideTut(E_TutMask tutMask)
    {
        if (dicTuts.ContainsKey(tutMask))
        {
            dicTuts[tutMask].Hide();
        }
    }

    public void ResetAll()
    {
        foreach (PartTutorialUi tut in dicTuts.Values)
        {
            tut.Hide();
        }

        circleHighlight.gameObject.SetActive(false);
        hand.gameObject.SetActive(false);
        vfxSmallCircle.SetActive(false); //circle
        vfxBigCircle.SetActive(false); //circle
        vfxSquare.gameObject.SetActive(false);
        // The rotation is reset here because SetHandRotate changes it and the change stays in
        // place.
        hand.transform.localEulerAngles = Vector3.zero;
        HideHand();
    }

    public void ActiveOption(bool isActive, E_TutMask tutMask)
    {
        if (dicTuts.ContainsKey(tutMask))
        {
            dicTuts[tutMask].ActiveOption(isActive);
        }
    }

    /// <summary>
    /// All three feature callouts share bgr, so activating any one of them rewires the background
    /// click to the latest callback.
    /// </summary>
    public void ActiveCampaignFeatureTut(bool isActive,Action onClick)
    {
        campaignFeatureTut.SetActive(isActive);

        ActiveBgr(isActive, onClick);
    }

    public void ActiveHeroInfoFeatureTut(bool isActive, Action onClick = null)
    {
        heroIconFeatureTut.SetActive(isActive);

        ActiveBgr(isActive, onClick);
    }

    public void ActiveAdventureFeatureTut(bool isActive, Action onClick = null)
    {
        adventureFeatureTut.SetActive(isActive);

        ActiveBgr(isActive, onClick);
    }

    /// <summary>
    /// Listeners are cleared first so repeated calls do not stack click handlers. A listener is
    /// added even when hiding, and a null onClick makes clicks do nothing.
    /// </summary>
    void ActiveBgr(bool isActive, Action onClick)
    {
        bgr.gameObject.SetActive(isActive);
        bgr.onClick.RemoveAllListeners();
        bgr.onClick.AddListener(() =>
        {
            onClick?.Invoke();
        });
    }

    /// <summary>
    /// Position and size are applied even when hiding, so the default arguments move the circle to
    /// the origin with zero size.
    /// </summary>
    public void ActiveCircleHightLight(bool isActive, Vector3 pos=default, Vector2 size=default)
    {
        circleHighlight.transform.position = pos;
        circleHighlight.gameObject.SetActive(isActive);
        circleHighlight.sizeDelta = size;
    }

    public void MoveHand(Vector3 startPos, Vector3 endPos)
    {
        hand.SetActive(true);
        handTw.Kill();
        Transform handTr = hand.transform;
        handTr.position = startPos;
        // Moves over one second and restarts from startPos forever, through SetLoops(-1, Restart),
        // until HideHand or another MoveHand kills it.
        handTw = handTr.DOMove(endPos, 1f).SetLoops(-1, LoopType.Restart);
    }

    public void HideHand()
    {
        hand.SetActive(false);
        handTw.Kill();
    }

    //centerPos : center
    public void MoveHand(Vector3 centerPos, float offset = 75f)
    {
        // Shifts 25 units left, then loops vertically from offset below the center to offset above
        // it. Example: center (100, 200) with offset 75 runs from (75, 125) to (75, 275).
        centerPos.x -= 25f;
        Vector3 one = centerPos;
        one.y -= offset;

        Vector3 two = centerPos;
        two.y += offset;

        MoveHand(one, two);
    }

    public void ActiveHand(Vector3 pos)
    {
        hand.transform.position = pos;
        hand.SetActive(true);
        handAnim.Anim();
    }

    /// <summary>
    /// Places the hand and the highlight circle together at pos and sizes the circle. It plays the
    /// tap animation even when isActive is false.
    /// </summary>
    public void ActiveHandTap(bool isActive, Vector3 pos = default, Vector2 size=default)
    {
        hand.SetActive(isActive);
        circleHighlight.gameObject.SetActive(isActive);
        hand.transform.position = pos;
        circleHighlight.transform.position = pos;
        circleHighlight.sizeDelta = size;
        handAnim.Anim();
    }

    /// <summary>
    /// The position is set in both cases, so hiding with the default argument also moves the effect
    /// to the origin.
    /// </summary>
    public void ActiveSmallCircleVfx(bool isActive, Vector3 pos = default)
    {
        vfxSmallCircle.SetActive(isActive);
        vfxSmallCircle.transform.position = pos;
    }

    public void ActiveBigCircleVfx(bool isActive, Vector3 pos = default)
    {
        vfxBigCircle.SetActive(isActive);
        vfxBigCircle.transform.position = pos;
    }

    /// <summary>
    /// Scales the square effect against a 280 by 280 base, so size (560, 140) gives scale (2, 0.5,
    /// 1). Play(true) also plays the child particle systems.
    /// </summary>
    public void ActiveVfxSquare(Vector3 pos, Vector2 size)
    {
        Vector2 baseSize = new Vector2(280, 280);

        float scaleX = size.x / baseSize.x;
        float scaleY = size.y / baseSize.y;
        
        vfxSquare.gameObject.SetActive(true);
        vfxSquare.gameObject.transform.localScale = new Vector3(scaleX, scaleY, 1f);
        vfxSquare.gameObject.transform.position = pos;
        vfxSquare.Play(true);
    }

    public void SetHandRotate(Vector3 rot)
    {
        hand.transform.localEulerAngles = rot;
    }
}
