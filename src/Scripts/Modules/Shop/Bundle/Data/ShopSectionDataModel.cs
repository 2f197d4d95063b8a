/*
 * Shop section that Newtonsoft fills through JsonProperty keys on private fields and that is
 * exposed as ISectionData. Only LayoutCode and TemplateCode can be reassigned after loading.
 */
using System;
using LevelEditor.Core;
using Newtonsoft.Json;

[Serializable]
public class ShopSectionDataModel : ISectionData
{
    [JsonProperty("id")] private int id = default;

    [JsonProperty("name")] private string name = default;

    [JsonProperty("category")] private string category = default;

    /// <summary>
    /// Nullable, so a missing or null "order" stays null instead of 0, and callers can tell unset
    /// from zero.
    /// </summary>
    [JsonProperty("order")] private int? order = default;

    [JsonProperty("layoutCode")] private string layoutCode = default;

    [JsonProperty("templateCode")] private string templateCode = default;
    
    [JsonProperty("listInShop")] private bool listInShop = default;

    public int Id => id;

    public string Name => name;

    public string Category => category;

    public int? Order => order;

    /// <summary>
    /// Settable; the setter writes the same field that the "layoutCode" key fills, replacing the
    /// loaded value.
    /// </summary>
    public string LayoutCode
    {
        get => layoutCode;
        set => layoutCode = value;
    }

    public string TemplateCode
    {
        get => templateCode;
        set => templateCode = value;
    }
    
    public bool ListInShop => listInShop;
}
