/*
 * Writes the passive spell's name and description from a hero view model into two text fields; the
 * icon image is left unchanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ComponentPassiveBonus : MonoBehaviour
{ 
    [SerializeField] private TMP_Text txtPassiveName;
    [SerializeField] private TMP_Text txtDes;
    [SerializeField] private Image imgIconSkill;
    
    public void LoadData(HeroInfoViewModel vmHeroInfo)
    {
        var passiveSpell = vmHeroInfo.PassiveSpellData;
        txtPassiveName.text = passiveSpell.Name;
        txtDes.text = passiveSpell.Description;
    }
}
