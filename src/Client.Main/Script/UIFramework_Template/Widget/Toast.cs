/*
 * Brief message banner. Setting properties writes the text, then slides the content from y -200 to
 * 0 while scaling it from zero over 0.3s. 1.5s of unscaled time later it hides the content and
 * clears isShow. Every tween targets this controller, so a new message or destroying the object
 * kills the previous run.
 */
using DG.Tweening;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.Pool;

[System.Serializable]
public class ToastProperties : WindowProperties
{
    public string txtContent;
    /// <summary>
    /// True from construction until the banner hides, so holders of the properties object can tell
    /// whether it is still showing.
    /// </summary>
    public bool isShow;

    public ToastProperties(string txtContent)
    {
        this.txtContent = txtContent;
        isShow = true;
    }
}

public class Toast : AWindowController<ToastProperties>
{
    [SerializeField] private TMP_Text txtContentPrefab;
    [SerializeField] private RectTransform content;

    protected IObjectPool<TMP_Text> poolTxtContent;

    public IObjectPool<TMP_Text> PoolTxtContent
    {
        get
        {
            // The pool is created on first access. Its instances are parented to this toast and
            // deactivated on release.
            return poolTxtContent ?? (poolTxtContent = new ObjectPool<TMP_Text>(OnCreate, OnGet, OnRelease, null, true,
                10, 10000));
        }
    }

    private void OnRelease(TMP_Text obj)
    {
        obj.gameObject.SetActive(false);
    }

    private void OnGet(TMP_Text obj)
    {
        obj.gameObject.SetActive(true);
    }

    private TMP_Text OnCreate()
    {
        return Instantiate(txtContentPrefab, this.transform);
    }

    static float startPosY = -200;
    static float endPosY = 0;

    protected override void OnPropertiesSet()
    {
        SetText(Properties.txtContent);
    }

    public void SetText(string text)
    {
        // The serialized text reference is written directly, so each call replaces the current
        // message.
        TMP_Text txtContent = txtContentPrefab;
        var content2 = content;
        content.gameObject.SetActive(true);
        txtContent.text = text;
        Vector2 pos = content2.anchoredPosition;
        pos.y = startPosY;
        content2.anchoredPosition = pos;
        DOTween.Kill(this);
        content2.DOAnchorPosY(endPosY, 0.3f).OnComplete(() => { ReleaseToast(txtContent); }).SetTarget(this);
        content2.localScale = Vector3.zero;
        content2.DOScale(Vector3.one, 0.3f).SetTarget(this);
    }

    private void ReleaseToast(TMP_Text text)
    {
        DOVirtual.DelayedCall(1.5f, () =>
        {
            content.gameObject.SetActive(false);
            Properties.isShow = false;
        }, ignoreTimeScale: true).SetTarget(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DOTween.Kill(this);
    }
}
