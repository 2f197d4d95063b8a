/*
 * A grid cell that shows one equipment entry with a selection highlight. Initialize wires the
 * button, and UpdateContent fills the item view and restores the highlight from Data.IsChoose. A
 * click first runs the context callback, which may toggle the highlight, then copies the highlight
 * back into Data so the choice survives cell reuse.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using FancyScrollView;
using UnityEngine;
using UnityEngine.UI;

public class BlacksmithCell : FancyGridViewCell<BlacksmithItemData, BlacksmithContext>
{
    [SerializeField] private HeroEquipmentItem heroEquipItem = default;
    [SerializeField] private Button btnClick = default;
    [SerializeField] private GameObject choose;

    public BlacksmithItemData Data;
    public bool IsChoose => choose.activeSelf;

    public override void Initialize()
    {
        base.Initialize();
        btnClick.onClick.AddListener(Click);
    }

    private void OnDestroy()
    {
        btnClick.onClick.RemoveAllListeners();
    }

    public override void UpdateContent(BlacksmithItemData itemData)
    {
        // itemData and its SavedData must be non-null here.
        var equipData = ContentManager.Instance.GetEquipmentData(itemData.SavedData.ingame_id);
        heroEquipItem.InitInEquipmentSlot(itemData.SavedData, equipData);
        Data = itemData;
        if (Data != null)
        {
            choose.SetActive(Data.IsChoose);
        }

    }

    public void ActiveChoose(bool isActive)
    {
        choose.SetActive(isActive);
    }

    private void Click()
    {
        Context.OnCellClicked?.Invoke(this);
        // Must follow the callback so the stored flag matches whatever the callback left on
        // screen.
        Data.IsChoose = choose.activeSelf;
    }
}
