using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class PurchaseCountData
{
    // ReSharper disable once NotAccessedField.Local
    [SerializeField, JsonProperty("purchased_count")]
    private int purchasedCount = default;

    /// <summary>
    /// Số lượng đã mua của bundle này
    /// </summary>
    public int PurchaseCount => purchasedCount;
}
