/*
 * Fills a renting card's detail panel. SetData runs the common, guild and profit parts for every
 * card. It then shows earned points for Leased and Rented cards and passive-skill text for the
 * rest; these two parts switch objectBonus and objectEarned in opposite directions. The guild part
 * is async void, so the guild icon can appear after SetData returns.
 */
using System;
using System.Collections.Generic;
using Game.Defines;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Game.Runtime;
using Game.Model;

namespace Game.UI {
    public class RentingCardInfo : MonoBehaviour {
        [SerializeField] private RentingCardHero heroCard;
        [Space]
        [SerializeField] private GameObject objectBonus;
        [SerializeField] private GameObject objectEarned;
        [SerializeField] private GameObject objectProfit;

        [Space]
        [SerializeField] private Image imageGuildIcon;
        [SerializeField] private Image imageSkillIcon;

        [Space]
        [SerializeField] private TMP_Text textName;
        [SerializeField] private TMP_Text textGuildName;
        [SerializeField] private TMP_Text textTime;
        [SerializeField] private TMP_Text textProfit;
        [SerializeField] private TMP_Text textPassiveDescription;
        [SerializeField] private TMP_Text textEarnedPoint;
        [SerializeField] private List<RentingStatBonus> statBonuses;

        public void SetData (ModelRentingCard data) {
            SetCommonInfo (data);
            SetGuildInfo (data);
            SetProfitInfo (data);
            if (data.Type == RentingCardType.Leased || data.Type == RentingCardType.Rented) {
                SetEarnedInfo (data);
            } else {
                SetBonusInfo (data);
            }
        }

        private void SetCommonInfo (ModelRentingCard data) {
            var cardData = data.Card;

            heroCard.SetData (cardData.hero);
            textName.text = cardData.GetLessorName ();
            textTime.text = GetTime (cardData.period_time);

            // A stat slot is filled and shown only when the hero has a stat at that index.
            // Example: 4 slots and 2 stats shows slots 0 and 1 and hides slots 2 and 3.
            for (int i = 0; i < statBonuses.Count; i++) {
                if (i < cardData.hero.nft_data.stats.Count) {
                    statBonuses[i].SetData (cardData.hero.nft_data.stats[i].id);
                }
                statBonuses[i].gameObject.SetActive (i < cardData.hero.nft_data.stats.Count);
            }
        }

        /// <summary>
        /// async void: callers cannot await it, and the icon assignment runs whenever GetGuildIcon
        /// completes.
        /// </summary>
        private async void SetGuildInfo (ModelRentingCard data) {
            var cardData = data.Card;

            // The label's parent is the guild row, which is hidden when the lessor has no guild.
            textGuildName.transform.parent.gameObject.SetActive (cardData.lessor_guild != null);

            if (cardData.lessor_guild != null) {
                textGuildName.text = cardData.lessor_guild.name;
                var guildIcon = await cardData.GetGuildIcon ();
                // A null icon leaves the previous sprite in place.
                if (guildIcon != null) {
                    imageGuildIcon.sprite = guildIcon;
                }
            }
        }

        private void SetProfitInfo (ModelRentingCard data) {
            int? profit = GetProfit (data);

            // Example: profit 30 gives "30% " followed by the localized profit word. A null profit
            // formats as nothing before the percent sign.
            textProfit.text = string.Format ("{0}% {1}", profit, Localization.Get (TextId.Common_Profit));

            // The profit row is hidden only for Lease cards.
            objectProfit.SetActive (data.Type != RentingCardType.Lease);
        }

        private void SetBonusInfo (ModelRentingCard data) {
            var cardData = data.Card;
            // Only the first passive skill id supplies the description text.
            var nft = CombatSystem.Content.ContentManager.Instance.Storage.NftSpellPassiveDatas[cardData.hero.nft_data.passive_skill_ids[0]];
            textPassiveDescription.text = nft.Description;

            objectBonus.SetActive (true);
            objectEarned.SetActive (false);
        }

        private void SetEarnedInfo (ModelRentingCard data) {
            textEarnedPoint.text = "12345";

            objectBonus.SetActive (false);
            objectEarned.SetActive (true);
        }

        private string GetTime (int? time) {
            // Example: null gives "Not setup yet", 1 gives "1 day" and 3 gives "3 days".
            return time == null ? "Not setup yet" : (time != 1 ? $"{time} days" : "1 day");
        }

        private int? GetProfit (ModelRentingCard data) {
            var cardData = data.Card;
            // Rent and Rented cards show the renter's share, and Lease and Leased cards show the
            // owner's share. Any other Type gives 0.
            switch (data.Type) {
                case RentingCardType.Rent:
                case RentingCardType.Rented:
                    return cardData.profit_hero_renter;
                case RentingCardType.Lease:
                case RentingCardType.Leased:
                    return cardData.profit_hero_owner;
                default:
                    return 0;
            }
        }

    }
}
