/*
 * Generic popup that copies a title, body text and size from its properties onto the UI each time
 * properties are set. Subclasses can override SetSize to change how the size is applied.
 */
using TMPro;
using UnityEngine;

[System.Serializable]
public class BasePopupProperties : deVoid.UIFramework.WindowProperties
{
    public string title;
    public string content;
    public bool hideAfterPressConfirm = true;
    public bool hideAfterPressCancel = true;
    /// <summary>
    /// Applied as the popup's sizeDelta unless the caller supplies another size.
    /// </summary>
    public Vector2 size = new Vector2(800, 700);
}

public class BasePopup : deVoid.UIFramework.AWindowController<BasePopupProperties>
{
    [SerializeField] private TMP_Text textTitle;
    [SerializeField] private TMP_Text textContent;
    [SerializeField] private RectTransform popupTransform;

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        textTitle.text = this.Properties.title;
        textContent.text = this.Properties.content;
        this.SetSize(this.Properties.size);
    }

    public virtual void SetSize(Vector2 size)
    {
        this.popupTransform.sizeDelta = size;
    }
}
