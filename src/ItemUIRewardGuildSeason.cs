/*
 * Shows one guild season reward tier and passes its nftValue, truncated to an int, to
 * OnSeeInfoReward when clicked.
 */
using System;
using ThirdPartyServices.Firebase;
using TMPro;
using UnityEngine;

public class ItemUIRewardGuildSeason : MonoBehaviour
{
    [SerializeField] private bool isSpecialReward;
    [SerializeField] private TMP_Text txtToken;
    [SerializeField] private TMP_Text txtRankPos;
    [SerializeField] private TMP_Text txtRewardValue;

    public Action<int> OnSeeInfoReward;

    private int _valueReward;

    public void LoadData(RemoteConfigGuildRewardData data)
    {
        _valueReward = (int)data.nftValue;
        // A numeric reward is formatted with a leading dollar sign and any other text is shown as
        // is. Special rewards show nftValue instead of a rank label.
        if (int.TryParse(data.rewardValue, out var rewardToken))
            txtToken.text = $"${rewardToken.FormatTokenSemicolon()}";
        else
            txtToken.text = $"{data.rewardValue}";

        if (isSpecialReward)
        {
            txtRewardValue.text = $"{data.nftValue}";
            return;
        }

        txtRankPos.text = $"Rank {data.rankPos}";
    }

    public void OnClickSeeInfoItem()
    {
        OnSeeInfoReward?.Invoke(_valueReward);
    }
}
