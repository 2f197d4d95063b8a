/*
 * A hero skill slot that shows an icon and reports clicks. LoadData stores the entry, starts
 * loading its sprite and rewires the toggle, so that turning the toggle on passes the stored entry
 * to OnSelectClick. SlotHeroSkillEntityData is the serializable entry the slot displays.
 */
using System;
using Lean.Gui;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ItemUISlotHeroSkill : MonoBehaviour
{
    [SerializeField]
    private Image imageSkill;
    private SlotHeroSkillEntityData _data;
    private LeanToggle _myToggle;
    public System.Action<SlotHeroSkillEntityData> OnSelectClick;
    public LeanToggle MyToggle => _myToggle ??= GetComponent<LeanToggle>();

    public void LoadData(SlotHeroSkillEntityData data)       
    {
        if (imageSkill == null)
            return;
        _data = data;
        // Icons load from a Sprites path, so "Textures/Skill/a" becomes "Sprites/Skill/a"; every
        // occurrence of the word is replaced.
        string path = _data.iconPath.Replace("Textures", "Sprites");
        LoadImage(path);
       
        MyToggle.TurnOff();
        // Clearing listeners first keeps repeated LoadData calls from stacking SelectClick
        // handlers.
        MyToggle.OnOn.RemoveAllListeners();
        MyToggle.OnOn.AddListener(SelectClick);
    }

    private async void LoadImage(string path)
    {
        // The image stays transparent until a sprite arrives, so a null load leaves the old sprite
        // invisible.
        imageSkill.DOFade(0, 0f);
        
        Sprite sprite = await CombatSystem.GamePlay.GraphicLoader.Instance.LoadSpriteAsync(path);
        if (sprite != null)
        {
            imageSkill.sprite = sprite;
            imageSkill.DOFade(1f, 0f);
        }
    }
    
    private void SelectClick()
    {
        OnSelectClick?.Invoke(_data);
    }




}

[Serializable]
public class SlotHeroSkillEntityData
{
    public string iconPath;
    public string name;
    public string description;
    public bool isNftSpell;

}
