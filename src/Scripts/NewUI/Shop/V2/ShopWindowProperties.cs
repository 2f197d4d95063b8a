/*
 * Carries the section and item data for opening the shop window, along with header-bar display
 * settings.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShopWindowProperties : BaseMenuWindowProperties
{
	public IEnumerable<ISectionData> sectionData;
	public IEnumerable<IShopItemData> shopItems;
	public ShopTabIndex highlightTabIndex;
	public bool openFromHeaderBar;
	public bool isChange;

	/// <summary>
	/// Shows the header bar with a title, currency, option and back buttons.
	/// </summary>
	public ShopWindowProperties()
	{
		HeaderBarWindowName = "Shop";
		ShouldHeaderBarShowCurrencyButtons = true;
		ShouldHeaderBarShowOptionButtons = true;
		ShouldHeaderBarShowWindowName = true;
		ShouldHeaderBarShowButtonBack = true;
	}
}
