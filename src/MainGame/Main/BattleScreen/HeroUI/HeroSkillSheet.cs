/*
 * Lists a character's active spells as selectable slots and shows the selected spell's name and
 * description. Setup with a hero view model and SetupShowGallery with bare character data both end
 * in LoadData. LoadData builds one entry per spell and appends the NFT passive spell when a stored
 * view model's character is an NFT. It then fills the slot views and selects the first one, and
 * slot clicks go to OnSeeInfoSkill.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class HeroSkillSheet : BasePanel
{
    [SerializeField] TMP_Text[] arrTxtNameSkill;
    [SerializeField] TMP_Text txtDescSkill;
    [SerializeField] Transform posContainSkill;
    [SerializeField] GameObject[] arrHolderTitle;

    List<ItemUISlotHeroSkill> _listItemSkill = new List<ItemUISlotHeroSkill>();

    HeroInfoViewModel _vmHeroInfo;

    public void SetupShowGallery(ICharacterData charData)
    {
        if (charData == null)
        {
            return;
        }
        LoadData(charData);
    }


    public void Setup(HeroInfoViewModel vmHeroInfo)
    {
        if (vmHeroInfo.CharacterData == null)
        {
            return;
        }
        _vmHeroInfo = vmHeroInfo;
        LoadData(vmHeroInfo.CharacterData);
    }

    void LoadData(ICharacterData data)
    {
        // Resolves each active spell id through ContentManager, keeping the id order as the slot
        // order.
        ISpellData[] listSpellData = (from id in new List<int>(data.ActiveSpellsID) select ContentManager.Instance.GetSpellData(id)).ToArray<ISpellData>();
        List<SlotHeroSkillEntityData> arrData = new List<SlotHeroSkillEntityData>();
        arrData = ((from x in (from x in listSpellData.ToList<ISpellData>() select x).ToList<ISpellData>()
                    select new SlotHeroSkillEntityData
                    {
                        iconPath = x.Icon,
                        description = x.Description,
                        name = x.Name,
                        isNftSpell = false
                    })
                    .ToList<SlotHeroSkillEntityData>());
        // This reads the view model stored by the last Setup call, not the data passed to
        // LoadData, so a gallery call after Setup can still add that hero's passive.
        if (_vmHeroInfo != null && _vmHeroInfo.CharacterData.IsNft)
        {
            INFTPassiveSpellData nftPassiveSpellData = _vmHeroInfo.PassiveSpellData;
            arrData.Add(new SlotHeroSkillEntityData
            {
                description = nftPassiveSpellData.Description,
                name = nftPassiveSpellData.Name,
                iconPath = nftPassiveSpellData.IconPath,
                isNftSpell = true
            });
        }
        // Recreated on each load; FillData calls the delegate once per entry with its view, so the
        // list ends with one view per entry.
        _listItemSkill = new List<ItemUISlotHeroSkill>();
        PetopiaExtentions.FillData<SlotHeroSkillEntityData, ItemUISlotHeroSkill>(posContainSkill, arrData, delegate (SlotHeroSkillEntityData itemData, ItemUISlotHeroSkill view, int index)
        {
            view.LoadData(itemData);
            view.OnSelectClick = OnSeeInfoSkill;
            _listItemSkill.Add(view);
        }, null);
        if (_listItemSkill.Count > 0)
        {
            _listItemSkill[0].MyToggle.TurnOn();
        }
    }

    private void OnSeeInfoSkill(SlotHeroSkillEntityData data)
    {
        if (data == null)
        {
            return;
        }

        // Every name label gets the same text; the first title holder is for regular spells, the
        // second for the NFT passive, and exactly one of them is active.
        for (int i = 0; i < arrTxtNameSkill.Length; i++)
        {
            arrTxtNameSkill[i].text = data.name;
        }
        txtDescSkill.text = data.description;
        arrHolderTitle[0].SetActive(!data.isNftSpell);
        arrHolderTitle[1].SetActive(data.isNftSpell);
    }
}
