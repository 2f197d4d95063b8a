/*
 * Draws a hero portrait from API renting data. The rarity config colours the name and level and
 * supplies the medal and frame sprites. Character content supplies the name and the avatar path.
 * The avatar loads asynchronously after everything else is set.
 */
using System;
using CombatSystem.Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Game.Runtime;
using Game.Model;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;

namespace Game.UI {
    public class RentingCardHero : MonoBehaviour {
        [SerializeField] private Image imageBackground;
        [SerializeField] private Image imageAvatar;
        [SerializeField] private Image imageRarity;
        [SerializeField] private Image imageLevelBg;
        [SerializeField] private TMP_Text textName;
        [SerializeField] private TMP_Text textLevel;

        public void SetData (ModelApiRentingHero data) {
            var config = DBM.Config.nftHeroSOData.GetRarityNft (data.nft_data.nft_rarity);
            var characterData = CombatSystem.Content.ContentManager.Instance.GetCharacterData (data.ingame_id);

            // Example: character name Knight with nft_id 42 shows as "Knight#42".
            textName.text = string.Format ("{0}#{1}", characterData.CharacterName, data.nft_id);
            textName.color = config.rarityColor;

            textLevel.text = string.Format ("Lv.{0}", data.level);
            textLevel.color = config.rarityColor;

            imageRarity.sprite = config.iconMedal;
            imageBackground.sprite = config.holderSlotAva;

            imageLevelBg.color = Color.white;

            // Forget starts the load without awaiting it, so SetData returns before the avatar
            // arrives.
            LoadAvatar (characterData.AvatarPath).Forget ();
        }

        private async UniTask LoadAvatar (string path) {
            var avatar = await GraphicLoader.Instance.LoadSpriteAsync (path);
            // A null load result keeps the current sprite rather than clearing it.
            if (avatar != null) {
                imageAvatar.sprite = avatar;
            }

        }

    }
}
