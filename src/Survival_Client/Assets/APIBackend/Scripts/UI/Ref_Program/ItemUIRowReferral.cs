/*
 * Fills one referral row: the name and profit are set at once, while the avatar and user ID arrive
 * later from an async user lookup. After each await, the row checks its current ID so that a
 * reused row drops results for an older entry.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CombatSystem.GamePlay;
using Logger = global::Logger;

public class ItemUIRowReferral : MonoBehaviour
{
    [SerializeField] private Image imgAvatar;
    [SerializeField] private TMP_Text txtUserName;
    [SerializeField] private TMP_Text txtUserID;
    [SerializeField] private TMP_Text txtProfit;

    /// <summary>
    /// Holds the ID most recently passed to LoadData, which the async steps compare against.
    /// </summary>
    private string currentMiraiId;

    public void LoadData(ReferralChildrenData data)
    {
        currentMiraiId = data.miraiId;
        LoadUserInfo(data.miraiId).Forget();
        // Stays zero when data.data is null, so the row then shows a zero profit.
        double totalRewardAmount = 0;
        
        if (data.data != null)
        {
            totalRewardAmount = data.data.totalReferralPrice;
        }
        
        txtProfit.text = SdkGuildHelper.GetPriceString(totalRewardAmount, 9);
        txtUserName.text = data.name;
    }

    private async UniTask LoadUserInfo(string miraiId)
    {
        try
        {
            var userData = await APIGame.GetUserInfoBasedMiraiId(miraiId);
            if (currentMiraiId != miraiId) return;
            
            var sprite = await GraphicLoader.Instance.LoadSpriteAsync(SdkGuildHelper.GetUserAvatarUrl(userData.extra_data.avatar_code));
            if (currentMiraiId != miraiId) return;
            imgAvatar.sprite = sprite;
            txtUserID.text = SdkGuildHelper.GetUserName(userData);
        }
        catch (System.Exception)
        {
            // If the lookup or the sprite load fails, the raw ID is shown in place of a user name.
            if (currentMiraiId != miraiId) return;
            txtUserID.text = $"{miraiId}";
        }
    }
}
