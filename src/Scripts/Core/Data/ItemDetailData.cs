/*
 * Serializable holder of an item's string id, name, description, type and package id.
 */
using System;

[Serializable]
public class ItemDetailData
{
    public string ItemID;
    public string Name;
    public string Description;
    public string Type;
    public string IdPackageItem;
}
