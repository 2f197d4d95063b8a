/*
 * Shows a tutorial highlight panel. Each Show sets the mask sprite, activates the object, moves
 * and sizes the rect, writes the description and sets the background alpha. The first overload
 * always uses defaultSpr with the glow off and can hide the text container. The second takes its
 * own sprite and follows the glow flag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PartTutorialUi : MonoBehaviour
{
    public TMP_Text txtDesc;
    public RectTransform rect;
    public Sprite defaultSpr;
    public Image maskImg;
    public GameObject glow;
    public GameObject txtOption;
    public Image bgr;
    public GameObject txtContainer;

    void ShowDefault(Vector3 pos, string desc, Vector2 size)
    {
        gameObject.SetActive(true);
        this.rect.position = pos;
        this.txtDesc.text = desc;
        this.rect.sizeDelta = size;
    }

    public void Show(Vector3 pos, string desc, Vector2 size, bool isShowGlow = false, float a = 0.8f, bool isShowTxt = true)
    {
        this.maskImg.sprite = this.defaultSpr;
        glow.SetActive(false);
        ShowDefault(pos, desc, size);
        SetBgrAlpha(a);
        txtContainer.SetActive(isShowTxt);
    }

    /// <summary>
    /// txtOption is switched off as well and stays off after a later Show until ActiveOption(true)
    /// is called.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        this.txtOption.SetActive(false);
    }

    public void Show(Vector3 pos, string desc, Vector2 size, Sprite sprite, bool isShowGlow = false, float a = 0.8f)
    {
        this.maskImg.sprite = sprite;
        glow.SetActive(isShowGlow);
        ShowDefault(pos, desc, size);
        SetBgrAlpha(a);
    }

    public void ActiveOption(bool isActive)
    {
        this.txtOption.SetActive(isActive);
    }

    /// <summary>
    /// Only the alpha changes; the default 0.8 from Show leaves the background partly see-through.
    /// </summary>
    void SetBgrAlpha(float a)
    {
        var clr = this.bgr.color;
        clr.a = a;

        this.bgr.color = clr;
    }
}
