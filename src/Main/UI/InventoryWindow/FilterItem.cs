/*
 * A filter tab button: a click reports the tab through OnClick, ActiveChoose switches its chosen
 * marker, icon sprite and text colour between the selected and normal looks, and ActiveNotify
 * shows or hides its badge.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FilterItem : MonoBehaviour
{
    [SerializeField] string title;
    [SerializeField] Sprite sprSelect;
    [SerializeField] Sprite sprNormal;
    [SerializeField] Color colorsSelect;
    [SerializeField] Color colorNormal;
    [SerializeField] Image imgIcon;
    [SerializeField] TMP_Text txtName;
    [SerializeField] Button btnClick;
    [SerializeField] GameObject choose;
    [SerializeField] GameObject notify;
    [SerializeField] bool isUseText;
    public Action<FilterItem> OnClick;

    private void Awake()
    {
        btnClick.onClick.AddListener(Click);
    }

    private void OnDestroy()
    {
        btnClick.onClick.RemoveListener(Click);
        // Cleared on destroy so that no click handler outlives the tab.
        OnClick = null;
    }

    private void Click()
    {
        OnClick?.Invoke(this);
    }

    public void ActiveChoose(bool isActive)
    {
        choose.SetActive(isActive);
        // When isActive is true the select sprite and colour are used; otherwise the normal pair
        // is used.
        Sprite spr = isActive ? sprSelect : sprNormal;
        Color color = isActive ? colorsSelect : colorNormal;

        imgIcon.sprite = spr;
        txtName.color = color;
    }

    public void ActiveNotify(bool isActive)
    {
        notify.SetActive(isActive);
    }
}
