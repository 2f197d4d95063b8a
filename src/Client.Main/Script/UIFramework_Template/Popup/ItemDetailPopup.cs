/*
 * Item detail tooltip placed beside a parent rect. When properties are set it hides itself,
 * anchors and offsets itself on the requested side, and fills in the text. It then awaits the icon
 * load before showing. While it is shown, holding the left mouse button outside its rect closes
 * it.
 */
using TMPro;
using UnityEngine;

[System.Serializable]
public class ItemDetailPopupProperties : deVoid.UIFramework.WindowProperties
{
    public string itemID;
    public int itemRarity;
    /// <summary>
    /// Anchor element whose world position and size decide where the popup appears.
    /// </summary>
    public RectTransform parent;
    public TypeAppearItemDetail typeAppear;
    public ItemDetailData data;
}
public class ItemDetailPopup : deVoid.UIFramework.AWindowController<ItemDetailPopupProperties>
{
    [SerializeField] private TMP_Text txtName;
    [SerializeField] private TMP_Text txtType;
    [SerializeField] private TMP_Text txtDes;
    [SerializeField] private ItemUISmallReward itemInfo;

    private RectTransform _rectTransform;
    RectTransform RectTransform => _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // The popup stays hidden until LoadData finishes, so it does not appear before the icon
        // has loaded.
        this.gameObject.SetActive(false);
        float offsetX;
        float offsetY = 0;
        switch (Properties.typeAppear)
        {
            case TypeAppearItemDetail.Left:
            {
                // Bottom-right anchor and pivot make the popup extend leftward. The offset is half
                // the parent width left and a full height down, so a 200x100 parent gives (-100,
                // -100).
                RectTransform.anchorMax=Vector2.right;
                RectTransform.anchorMin=Vector2.right;
                RectTransform.pivot=Vector2.right;
                offsetX = (-Properties.parent.sizeDelta.x / 2);
                offsetY = (-Properties.parent.sizeDelta.y);
                break;
            }
            case TypeAppearItemDetail.Right:
            {
                // This mirrors the Left case and extends rightward, so a 200x100 parent gives
                // (100, -100).
                RectTransform.anchorMax=Vector2.zero;
                RectTransform.anchorMin=Vector2.zero;
                RectTransform.pivot=Vector2.zero;
                offsetX = (Properties.parent.sizeDelta.x / 2);
                offsetY = (-Properties.parent.sizeDelta.y);
                break;
            }
            default:
            {
                RectTransform.anchorMax=Vector2.right;
                RectTransform.anchorMin=Vector2.right;
                RectTransform.pivot=Vector2.right;
                offsetX = (-Properties.parent.sizeDelta.x / 2);
                break;
            }
        }
        // The popup first snaps to the parent's world position, then the offset is added in
        // anchored space.
        this.gameObject.transform.position = Properties.parent.position;
        this.RectTransform.anchoredPosition+=new Vector2(offsetX, offsetY);
        this.RectTransform.ForceUpdateRectTransforms();
        LoadData();
    }

    private async void LoadData()
    {
        txtDes.text = Properties.data.Description;
        txtName.text = Properties.data.Name;
        txtType.text = Properties.data.Type;
        // itemID must be a numeric string. int.Parse throws otherwise, and because this is async
        // void the popup then stays inactive.
        await itemInfo.LoadData(new ItemRewardData()
        {
            ItemID = int.Parse(Properties.itemID),
            ItemRarity = Properties.itemRarity,
        });
        this.gameObject.SetActive(true);
    }

    private void Update()
    {
        // This fires on every frame the button is held outside, not only on the first click.
        if (Input.GetMouseButton(0))
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(RectTransform, Input.mousePosition))
            {
                UI_Close();
            }
        }
    }
}
