using System;
using deVoid.UIFramework;
using UnityEngine;
using UnityEngine.UI;

/// Properties of a main-menu window; they also say how the header bar looks while the window is open.
[Serializable]
public class BaseMenuWindowProperties : WindowProperties, IHeaderBarAppearanceConfig
{
    public string HeaderBarWindowName { get; set; }
    public bool HideBackButton { get; set; }
    public bool ShouldHeaderBarShowWindowName { get; set; }
    public bool ShouldHeaderBarShowButtonBack { get; set; }
    public bool ShouldHeaderBarShowCurrencyButtons { get; set; }
    public bool ShouldHeaderBarShowOptionButtons { get; set; }
    public Action OnBackAction { get; set; }
}

/// A full-screen window of the main menu: on open it sets the header bar from its properties, then shows them.
public abstract class BaseMainMenuWindow<TProps> : AWindowController<TProps> where TProps : BaseMenuWindowProperties
{
    [SerializeField] private Button buttonClose;

    protected override void AddListeners()
    {
        base.AddListeners();
        if (buttonClose != null) buttonClose.onClick.AddListener(UI_Close);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        if (buttonClose != null) buttonClose.onClick.RemoveListener(UI_Close);
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        APIEventManager.Dispatcher.PostEvent(EventID.ChangeHeaderBarAppearance, Properties);
        OnSetProperties(Properties);
    }

    protected virtual void OnSetProperties(TProps props)
    {
    }
}
