/*
 * Serializable purchase record: ids, a processed flag, source and transaction ids, a list of
 * ShopPurchasedItem item_id/amount pairs, and a bundle_data that starts null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShopPurchaseDataModel
{
    public int id;
    public bool processed;
    public string bundle_id;
    public string source;
    public string transaction_id;
    public int user_id;
    public List<ShopPurchasedItem> items;
    public string game_transaction_id;
    public ShopBundleDataModel bundle_data = null;
}
[Serializable]
public class ShopPurchasedItem
{
    public int amount;
    public string item_id;
}
