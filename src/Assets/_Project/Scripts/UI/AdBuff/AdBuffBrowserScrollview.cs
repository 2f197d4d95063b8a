/*
 * Adapts a recycling scroll view to ad-buff rows. It asks Datasource for the row count and for
 * each row's data, binds that data into reused item views, and forwards each row's watch-ad press
 * to Delegate with the row index. Datasource must be set before RefreshView or any row update.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class AdBuffBrowserScrollview : OSA<BaseParamsWithPrefab, AdBuffItemViewsHolder>
{
	[SerializeField] private bool freezeContentEnd = false;
	[SerializeField] private bool keepVelocityOnCountChange = false;
	
	public IAdBuffBrowserDatasource Datasource { get; set; }
	public IAdBuffBrowserDelegate Delegate { get; set; }
	
	public void RefreshView()
	{
		ResetItems(Datasource.GetDataCount(), freezeContentEnd, false);
	}

	protected override AdBuffItemViewsHolder CreateViewsHolder(int itemIndex)
	{
		var instance = new AdBuffItemViewsHolder();
		instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex, true, true);
		// The callback is attached once per created holder and stays on recycled holders; the
		// index it reports comes from the row's latest ApplyData.
		instance.item.onViewAd = OnItemViewAd;
		return instance;
	}

	private void OnItemViewAd(int index)
	{
		Delegate?.OnItemViewAd(index);
	}

	protected override void UpdateViewsHolder(AdBuffItemViewsHolder newOrRecycled)
	{
		var data = Datasource.GetDataAt(newOrRecycled.ItemIndex);

		newOrRecycled.UpdateViews(data, newOrRecycled.ItemIndex);
	}
}
