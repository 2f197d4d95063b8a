/*
 * Rebuilds the icons for buffs currently in effect. Each call destroys the previous icons, then
 * instantiates one AdBuffItemHolder under itemHolder for each entry whose IsAffecting returns true
 * and fills it with that entry's data.
 */
using CombatSystem.Content;
using System.Collections.Generic;
using UnityEngine;

public class CurrentAdBuffHolder : MonoBehaviour
{
	[SerializeField] private AdBuffItemHolder itemPrefab;
	[SerializeField] private Transform itemHolder;
	[SerializeField] private List<AdBuffItemHolder> items = new List<AdBuffItemHolder>();
	
	public void ApplyData(List<DailyAdBuffData> buffs)
	{
		ClearCurrentItems();
		foreach (var b in buffs)
		{
			if (b.IsAffecting())
			{
				var item = CreateItem();
				var inGameBuff = ContentManager.Instance.GetBuffData(b.InGameBuffId);
				item.ApplyData(new AdBuffItemViewData
				{
					buffId = b.BuffID,
					adItemName = b.AdItemName,
					buffCurrent = b.CurrentClaim,
					buffLimit = b.Limit,
					isActivating = b.IsAffecting(),
					buffDuration = b.EffectTime,
					buffName = inGameBuff.Name,
					buffIconPath = b.IconPath,
					buffDescription = b.Description,
					buffActiveTime = b.AffectAt,
				});

				items.Add(item);
			}
		}
	}

	private AdBuffItemHolder CreateItem()
	{
		return Instantiate(itemPrefab, itemHolder);	
	}

	private void ClearCurrentItems()
	{
		if (items.Count == 0) return;

		for (int i = 0; i < items.Count; i++)
		{
			// Icons destroy themselves when their countdown ends, so entries may already be
			// destroyed objects, which Unity compares equal to null.
			if (items[i] == null) continue;
			Destroy(items[i].gameObject);
		}
		items.Clear();
	}
}
