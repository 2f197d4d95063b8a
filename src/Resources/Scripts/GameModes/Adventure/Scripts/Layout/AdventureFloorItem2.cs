/*
 * A floor cell in the adventure floor scroller shows the floor title and its locked, unlocked and
 * selected states, and passes clicks to the scroller context. AdventureFloorItemData2 holds one
 * floor's number, state and challenge config. It also points back to the cell that last displayed
 * it, so selection can be changed on that cell.
 */
using QuantumCore.API;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class AdventureFloorItem2: FancyScrollView.FancyScrollRectCell<AdventureFloorItemData2, AdventureFloorContext>
{
    [SerializeField] private TMP_Text txtFloor;
    [SerializeField] private GameObject partLock;
    [SerializeField] private GameObject partNormal;
    [SerializeField] private GameObject partSelect;
    [SerializeField] private GameObject road;
    [SerializeField] private Button btnClick;

    public AdventureFloorItemData2 ItemData { get; private set; }

    private void Awake()
    {
        btnClick.onClick.AddListener(OnClick);
    }

    private void OnDestroy()
    {
        btnClick.onClick.RemoveAllListeners();
    }

    void OnClick()
    {
        // Passes this cell, not its data, to the context's click handler.
        Context.OnClick.Invoke(this);
    }

    public override void UpdateContent(AdventureFloorItemData2 itemData)
    {
        ItemData = itemData;
        txtFloor.text = itemData.Title;
        
        partNormal.SetActive(itemData.IsUnlock);
        partLock.SetActive(!itemData.IsUnlock);
        partSelect.SetActive(itemData.IsSelect);
        // The road part is hidden for floor 1 only.
        road.SetActive(itemData.Id > 1);
        // Links the data back to this cell; since FancyScrollView reuses cells, Owner reflects the
        // latest cell bound to this data.
        itemData.Owner = this;
    }

    public void SetSelect(bool isSelect)
    {
        if (!ValidateData())
        {
            return;
        }
        // Updates the stored flag as well as the view, because UpdateContent reads IsSelect again
        // when the cell is rebound.
        ItemData.IsSelect = isSelect;
        partSelect.SetActive(ItemData.IsSelect);
    }

    private bool ValidateData()
    {
        if (ItemData == null)
        {
            return false;
        }
        return true;
    }
}

public class AdventureFloorItemData2
{
    public int Id { get; set; }
    public bool IsUnlock { get; set; }
    public bool IsSelect { get; set; }
    public string Title
    {
        get { return $"Challenge {Id}"; }
    }
    public AdventureFloorItem2 Owner { get; set; }
    public IChallengeAdventureConfig Config { get; set; }

    public AdventureFloorItemData2(int id, bool isUnlock, bool isSelect, IChallengeAdventureConfig config)
    {
        Id = id;
        IsUnlock = isUnlock;
        IsSelect = isSelect;
        Config = config;
    }
}
