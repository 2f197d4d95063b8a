/*
 * Fills one material slot with an item's icon, rarity frame and amount label. The icon and frame
 * sprites load asynchronously through GraphicLoader. isDestroy, set in OnDestroy, stops both
 * loaders from touching the images if the slot was destroyed during the await. One Init overload
 * shows owned over required amounts for an upgrade, one shows a plain count, and one looks the
 * item up from saved inventory data.
 */
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using DBM;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PartItemUpgradeMat : MonoBehaviour
{
    [SerializeField]
    private Image imgIcon;
    [SerializeField]
    private Image imgRarity;
    [SerializeField]
    private TMP_Text txtAmount;

    public SavedInventoryItem SavedData;

    private Sprite defaultFrameRarity;

    ContentManager content = ContentManager.Instance;
    private IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();
    private ScriptableUserInventory userInventory => UserInventoryManager.Instance.UserInventory;

    bool isDestroy;
    private void Awake()
    {
        isDestroy = false;
    }

    void OnDestroy()
    {
        isDestroy = true;
    }

    public async void Init(IGameItem gameItem, IUpgradeable levelUp)
    {
        await SetIcon(gameItem);
        await SetRarity(gameItem);

        uint amountOwn = 0;
        // An item missing from the inventory counts as zero owned.
        if (userInventory.DicItemByItem.ContainsKey(gameItem.ID))
        {
            amountOwn = userInventory.DicItemByItem[gameItem.ID].count;
        }

        int amountRequire = levelUp.GetAmount(gameItem);
        // Only the required number is coloured, with one colour when enough is owned and another
        // when short. For example, 3 owned of 5 required shows 3/5 with 5 in the shortage colour.
        string colorEnough = amountOwn >= amountRequire ? "<color=#71FF3F>" : "<color=#FF6D3F>";
        txtAmount.text = $"{amountOwn}/{colorEnough}{amountRequire}";
    }

    public async Task Init(IGameItem gameItem, int amount)
    {
        await SetIcon(gameItem);
        await SetRarity(gameItem);
        txtAmount.text = amount.ToString();
    }

    public void Init(SavedInventoryItem savedData)
    {
        SavedData = savedData;
        IGameItem gameItem = content.GetGameItem(savedData.id);
        Init(gameItem, (int)savedData.count);
    }

    private async Task SetIcon(IGameItem gameItem)
    {
        Sprite sp = await GraphicLoader.Instance.LoadSpriteAsync(gameItem.IconPath);
        if (isDestroy) return;
        if (sp != null)
        {
            imgIcon.sprite = sp;
        }
    }

    private async Task SetRarity(IGameItem gameItem)
    {
        // The frame set on the prefab is captured on first use and restored whenever no rarity
        // data or rarity sprite is found.
        if (defaultFrameRarity == null)
        {
            defaultFrameRarity = imgRarity.sprite;
        }

        IRarityData rarity = rarityService.GetRarityData((int)gameItem.Rarity);
        if (rarity == null)
        {
            imgRarity.sprite = defaultFrameRarity;
            return;
        }

        Sprite sp = await GraphicLoader.Instance.LoadSpriteAsync(rarity.EquipIconPath);
        if (isDestroy) return;
        if (sp != null)
        {
            imgRarity.sprite = sp;
        }
        else
        {
            imgRarity.sprite = defaultFrameRarity;
        }
    }
}
