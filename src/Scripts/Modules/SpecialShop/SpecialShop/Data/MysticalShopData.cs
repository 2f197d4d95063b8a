/*
 * Special-shop event whose Data list starts empty and holds MysticalItemShopData entries with a
 * MysticalItemID.
 */
using System.Collections.Generic;

[System.Serializable]
public class MysticalShopData : BaseSpecialShopData
{
    public List<MysticalItemShopData> Data = new List<MysticalItemShopData>();
}
[System.Serializable]
public class MysticalItemShopData : BaseItemSpecialShopData
{
    public string MysticalItemID;
}
