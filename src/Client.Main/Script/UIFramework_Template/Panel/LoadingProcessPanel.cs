/*
 * Shows loading progress as a fill bar, a percent label and an effect marker that slides along the
 * bar. Values arrive either by direct calls or through dispatcher events, which are subscribed in
 * Awake and removed in OnDestroy. Both routes end in SetPercent, which expects a 0–100 scale.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingProcessPanel : deVoid.UIFramework.APanelController
{
    [SerializeField] private TMP_Text textNote;
    [SerializeField] private TMP_Text textPercent;
    [SerializeField] private Image imageFill;
    [SerializeField] private RectTransform vfxHolderTransform;
    [SerializeField] private RectTransform panelRect;

    private float loadingBarSlideLength;
    private Tween tweenAnimationValue;
    float currentValue;

    protected override void Awake()
    {
        base.Awake();
        // Marker travel is the screen width minus the absolute sum of the fill and panel width
        // deltas; e.g. width 1920 with deltas 1600 and -200 gives 1920 - 1400 = 520. It is
        // measured only once, here.
        this.loadingBarSlideLength = Screen.width-Mathf.Abs(imageFill.rectTransform.sizeDelta.x+panelRect.sizeDelta.x);
        APIEventManager.Dispatcher.RegisterListener(EventID.LoadingProcessPanelUpdateValue, OnUpdateValue);
        APIEventManager.Dispatcher.RegisterListener(EventID.LoadingProcessPanelSetNote, OnSetNote);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        APIEventManager.Dispatcher.RemoveListener(EventID.LoadingProcessPanelUpdateValue, OnUpdateValue);
        APIEventManager.Dispatcher.RemoveListener(EventID.LoadingProcessPanelSetNote, OnSetNote);
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        this.SetPercent(0);
    }

    private void OnSetNote(object obj)
    {
        string note = (string)obj;
        this.SetNote(note);
    }

    public void SetNote(string note)
    {
        this.textNote.text = note;
    }

    private void OnUpdateValue(object obj)
    {
        // The event payload must be a boxed float, because unboxing any other type throws.
        float value = (float)obj;
        this.SetPercent(value);
    }

    /// <summary>
    /// For example, 45.5 shows "45.50%", sets fillAmount to 0.455 and places the marker at 0.455 of
    /// the travel distance.
    /// </summary>
    public void SetPercent(float value)
    {
        this.textPercent.text = value.ToString("0.00") + "%";
        this.imageFill.fillAmount = value / 100;
        this.SetVfxPosition(value / 100);
    }

    private void SetVfxPosition(float percent)
    {
        float currentPosX = this.loadingBarSlideLength * percent;
        this.vfxHolderTransform.anchoredPosition = new Vector2(currentPosX, this.vfxHolderTransform.anchoredPosition.y);
    }
}
