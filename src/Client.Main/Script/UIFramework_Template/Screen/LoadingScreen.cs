/*
 * Full-screen loading overlay configured from its properties. It shows an optional cancel button
 * that cancels a caller-supplied token source. The background is either opaque with optional text,
 * or transparent and fading in with fixed text after a delay. Closing disposes the token source.
 */
using System.Threading;
using DG.Tweening;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Properties for the <see cref="LoadingScreen"/>.
/// </summary>
[System.Serializable]
public class LoadingScreenProperties : WindowProperties
{
    public string loadingText;
    public bool showLoadingText;
    public bool showImage;
    public bool showWithButtonCancel;
    /// <summary>
    /// Caller-owned token source. Cancel signals it and UI_Close disposes it, so it must not be
    /// used after the screen closes.
    /// </summary>
    public CancellationTokenSource cts;
    public LoadingScreenProperties(bool showLoadingText, string loadingText = "", bool isShowImage = false,
        bool isShowWithButtonCancel = false, CancellationTokenSource cts = null)
    {
        this.showLoadingText = showLoadingText;
        this.loadingText = loadingText;
        this.showImage = isShowImage;
        this.showWithButtonCancel = isShowWithButtonCancel;
        this.cts = cts;
    }
}

/// <summary>
/// Controller for the LoadingScreen UiWindow object.
/// </summary>
public class LoadingScreen : AWindowController<LoadingScreenProperties>
{
    [SerializeField] private TMP_Text textLoading;
    [SerializeField] private Image bgr;
    [SerializeField] private Button btnCancel;

    protected override void AddListeners()
    {
        base.AddListeners();
        // Clearing first keeps repeated AddListeners calls from stacking duplicate cancel
        // handlers.
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(OnClickCancel);
    }

    protected override void OnPropertiesSet()
    {
        btnCancel.gameObject.SetActive(this.Properties.showWithButtonCancel);
        if (this.Properties.showImage)
        {
            var color = bgr.color;
            color.a = 1;
            bgr.color = color;
        }
        else
        {
            // Killing tweens that target this controller stops a fade left over from an earlier
            // opening.
            DOTween.Kill(this);
            DOTween.Sequence(this);

            var colorZero = bgr.color;
            colorZero.a = 0;
            bgr.color = colorZero;
            textLoading.gameObject.SetActive(false);

            // Fades to 75% alpha over 0.1s after a 0.5s delay. The text is switched on only when
            // the fade starts.
            bgr.DOFade(0.75f, 0.1f).SetTarget(this).OnStart(() =>
            {
                textLoading.text = "Loading...";
                textLoading.gameObject.SetActive(true);
            }).SetDelay(0.5f);
            // Returning here skips the text branch below, so showLoadingText and loadingText are
            // ignored when showImage is false.
            return;
        }

        if (!this.Properties.showLoadingText)
        {
            textLoading.gameObject.SetActive(false);
        }
        else
        {
            string loadingText = this.Properties.loadingText;
            // A null or empty text falls back to "Loading".
            this.textLoading.text = string.IsNullOrEmpty(loadingText) ? "Loading" : loadingText;
            textLoading.gameObject.SetActive(true);
        }
    }

    public void OnClickCancel()
    {
        this.Properties.cts?.Cancel();
    }

    public override void UI_Close()
    {
        Properties.cts?.Dispose();
        base.UI_Close();
    }
}
