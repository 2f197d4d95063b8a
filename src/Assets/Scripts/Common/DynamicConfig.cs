/*
 * Four IUseSpecialConfig implementations, each answering whether special config applies. The
 * default always answers false and the campaign one always true. The shop one answers true only
 * while the shop view model's item dictionary has one fixed item id. The login one answers true
 * only when daily reward data exists and has at least one beginner reward.
 */
using CombatSystem.Content;
using CombatSystem.Content.ModuleContent.DynamicConfig;
using UnityEngine;

namespace CombatSystem.Core
{
    public class DefaultSpecialConfig : IUseSpecialConfig
    {
        public bool IsUseSpecialConfig()
        {
            return false;
        }
    }



    public class CampaingUseSpecialConfig : IUseSpecialConfig
    {
        public bool IsUseSpecialConfig()
        {
            return true;
        }
    }

    public class ShopIAPUseSpecilaConfig : IUseSpecialConfig
    {
       public bool IsUseSpecialConfig()
        {
            string id = "starter_pack_01";
            if(APIManager.Data.ShopViewModel.DicShopItemById.ContainsKey(id))
            {
                return true;
            }

            return false;
        }
    }

    public class Login7DaySpecialConfig : IUseSpecialConfig
    {
        public bool IsUseSpecialConfig()
        {
            DailyRewardData dailyRewardData = APIManager.Data.DailyRewardViewModel.dailyRewardData;
            // Missing daily reward data counts as false, so the Count read below is only reached
            // when the data is present.
            if (dailyRewardData == null) return false;
            if (dailyRewardData.beginner_rewards.Count > 0) return true;
            return false;
        }
    }




}
