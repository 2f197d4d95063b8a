using FancyScrollView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// A floor of the layout-1 adventure tower: its number, locked or open, and whether it is the selected one.
public class AdventureDetailFloorItem1 : FancyScrollRectCell<AdventureDetailFloorItem1.Data, AdventureLayout1Context>
{
    public class Data
    {
        public int Floor { get; set; }
        public bool IsUnlock { get; set; }
        public string Title => $"Floor {Floor}";

        public Data(int floor, bool isUnlock)
        {
            Floor = floor;
            IsUnlock = isUnlock;
        }
    }

    [SerializeField] private TMP_Text txtFloor;
    [SerializeField] private GameObject partLock;
    [SerializeField] private GameObject partNormal;
    [SerializeField] private GameObject partSelect;
    [SerializeField] private Button btnClick;

    public Data ItemData { get; private set; }

    private void Awake()
    {
        btnClick.onClick.AddListener(OnClick);
    }

    private void OnDestroy()
    {
        btnClick.onClick.RemoveAllListeners();
    }

    private void OnClick()
    {
        Context.OnCellClicked?.Invoke(Index);
    }

    public override void UpdateContent(Data itemData)
    {
        ItemData = itemData;
        txtFloor.text = itemData.Title;
        partNormal.SetActive(itemData.IsUnlock);
        partLock.SetActive(!itemData.IsUnlock);
        partSelect.SetActive(Context.SelectedIndex == Index);
    }
}
