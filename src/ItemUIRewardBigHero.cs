/*
 * Fills a hero reward card from character data, always showing level 1 with the star bar and
 * claimed mark hidden; SetClaimed later toggles only the claimed mark.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Core.General;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class ItemUIRewardBigHero : MonoBehaviour
{
    [SerializeField]
    private Image imgAvatar;
    [SerializeField]
    private TMPro.TMP_Text txtLevel;
    [SerializeField]
    private TMPro.TMP_Text txtCharName;
    [SerializeField]
    private GameObject objBarStar;
    [SerializeField]
    private GameObject objClaimed;

    public async void LoadData(CombatSystem.Core.ICharacterData data)
    {
        gameObject.SetActive(true);
        Sprite spr = await GraphicLoader.Instance.LoadSpriteAsync(data.AvatarPath);
        // The name and level are written only after the sprite load completes, and a null sprite
        // keeps whatever avatar was already shown.
        if (spr != null)
        {
            imgAvatar.sprite = spr;
        }
        txtLevel.text = "Lv.1";
        txtCharName.text = data.CharacterName;
        objBarStar.SetActive(false);
        objClaimed.SetActive(false);
    }

    public void SetClaimed(bool isClaim)
    {
        objClaimed.SetActive(isClaim);
    }
}
