/*
 * A single progress marker: a label plus a status image whose sprite and size come from a
 * serialized pair per status. Show and Hide switch the whole GameObject on or off, and
 * NextStateProgressPanel drives all three calls while building its row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StateProgressItem : MonoBehaviour
{
    [SerializeField] private TMP_Text textItem;
    [SerializeField] private Image imageStatus;
    [SerializeField] private Sprite passedSprite;
    [SerializeField] private Sprite currentSprite;
    [SerializeField] private Sprite lockedSprite;
    [SerializeField] private Vector2 passedSize;
    [SerializeField] private Vector2 currentSize;
    [SerializeField] private Vector2 lockedSize;

    public enum Status
    {
        passed,
        current,
        locked
    }

    public void SetTextItem(string value)
    {
        textItem.text = value;
    }

    public void SetStatus(Status status)
    {
        // Sprite and sizeDelta change together, so each status gets its own image footprint. A
        // value outside the three enum members falls to default and leaves the image as it was.
        switch (status)
        {
            case Status.passed:
                imageStatus.sprite = passedSprite;
                imageStatus.rectTransform.sizeDelta = passedSize;
                break;
            case Status.current:
                imageStatus.sprite = currentSprite;
                imageStatus.rectTransform.sizeDelta = currentSize;
                break;
            case Status.locked:
                imageStatus.sprite = lockedSprite;
                imageStatus.rectTransform.sizeDelta = lockedSize;
                break;
            default:
                break;
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
