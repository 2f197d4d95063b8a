/*
 * Defines the flat per-row data for ad-buff views, and the views holder that binds it to the
 * AdBuffItem on each row's root.
 */
using CombatSystem.GamePlay;
using Com.TheFallenGames.OSA.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Code.UserData;

public class AdBuffItemViewData
{
    public string buffId;
    public string buffIconPath;
    public string buffName;
    public string buffDescription;
	
    public int buffLimit;
    public int buffCurrent;
    /// <summary>
    /// Duration in seconds and activation time in Unix seconds, since the item views compare both
    /// against the current timestamp.
    /// </summary>
    public long buffDuration;
    public long buffActiveTime;

    public string adItemName;
    public bool isActivating;
}

public class AdBuffItemViewsHolder : BaseItemViewsHolder
{
    public AdBuffItem item;
    public override void CollectViews()
    {
        base.CollectViews();

        item = root.GetComponent<AdBuffItem>();
    }

    public void UpdateViews(AdBuffItemViewData dataModel, int index)
    {
        item.ApplyData(index, dataModel);
    }
}
