/*
 * A panel that describes one spell. Init fills the name, cooldown and description, moves the text
 * block to the given position and then loads the icon asynchronously; Open and Close show or hide
 * that text block along with the panel.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelHeroDetailSkill : APanel
{
    [SerializeField]
    Image imgSkillIcon;
    [SerializeField]
    TextMeshProUGUI txtSkillName;
    [SerializeField]
    TextMeshProUGUI txtCooldown;
    [SerializeField]
    TextMeshProUGUI txtDescription;
    [SerializeField]
    Transform trfTextDirection;

    public async void Init(ISpellData spellData, Vector3 pos)
    {
        txtSkillName.text = spellData.Name;
        // <sprite=2> is a TextMeshPro inline sprite tag drawn before the cooldown number.
        txtCooldown.text = $"<sprite=2> {spellData.Cooldown}";
        txtDescription.text = spellData.Description;
        trfTextDirection.position = pos;

        string path = spellData.Icon.Replace("Textures", "Sprites");
        // The texts are already set while the icon may arrive later; a null sprite keeps the
        // previous icon.
        Sprite sp = await GraphicLoader.Instance.LoadSpriteAsync(path);
        if (sp != null)
        {
            imgSkillIcon.sprite = sp;
        }
    }

    public override void Close()
    {
        base.Close();
        trfTextDirection.gameObject.SetActive(false);
    }

    public override void Open()
    {
        base.Open();
        trfTextDirection.gameObject.SetActive(true);
    }
}
