/*
 * Hero slot in a hero list, filled either as unlocked from a HeroInfoViewModel or as locked from
 * raw character data. Unlocked NFT heroes get a name and level in rarity colour, a medal, a holder
 * frame and an avatar that fades in after it loads. Other heroes get name, level, icon and rarity
 * frame, with the NFT parts hidden. Locked slots also show an unlock condition. When a view model
 * is set it also drives the notification marker through HandleNotifyHero and decides which window
 * a click opens.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CombatSystem.Content;
using CombatSystem.Core;
using TMPro;
using System;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
public class ItemUISlotHero : MonoBehaviour
{
    [SerializeField] private TMP_Text txtName;
    [SerializeField] private TMP_Text txtLevel;
    [SerializeField] private TMP_Text txtUnlockCondition;
    [SerializeField] private GameObject partNoUnlock;
    [SerializeField] private Image imgIcon;
    [SerializeField] private Image imgRarity;
    [SerializeField] private Image imgNftAvatar;
    [SerializeField] private Image imgNftMedal;
    [SerializeField] private Image imgHolderFrame;
    [SerializeField] private Image imgHolderLevel;
    [SerializeField] private GameObject goNotify;

    private IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();
    private HandleNotifyHero _handleNotifyHero;
    private HeroInfoViewModel _heroViewModel;
    private CombatSystem.Core.ICharacterData _charDataFromLockHero;
    /// <summary>
    /// Built on first read from the current view model, so it may only be read while _heroViewModel
    /// is set.
    /// </summary>
    private HandleNotifyHero HandleNotifyHero => _handleNotifyHero ??= new HandleNotifyHero(_heroViewModel.CharacterData, goNotify);
    public void LoadUnlockSlot(HeroInfoViewModel vmHeroData)
    {
        _heroViewModel = vmHeroData;
        partNoUnlock.SetActive(false);
        // The NFT branch fills the slot from HeroData and does not call LoadData.
        if (_heroViewModel.CharacterData.IsNft)
        {
            LoadNftData();
        }
        else
        {
            LoadData(vmHeroData.CharacterData);
        }

        // Runs only for unlocked slots, because locked slots have no view model to build a
        // notifier from.
        CheckNotify();
    }

    public void LoadLockSlot(CombatSystem.Core.ICharacterData charData)
    {
        // Clearing the view model makes OnDisable skip the notifier and makes OnClickChoose open
        // the unlock window.
        _heroViewModel = null;
        _charDataFromLockHero = charData;
        partNoUnlock.SetActive(true);
        var unlockData = charData.SpecialUnlockConfig;
        // The unlock text is chosen in order: a special unlock description, then a gem price from
        // the coin config, then the plain word Lock.
        if (unlockData != null)
        {
            txtUnlockCondition.text = unlockData.Description;
        }
        else
        {
            var coinUnlock = charData.CoinUnlockConfig;
            if(coinUnlock!=null)
            {
                var shopUnlock = (CombatSystem.Core.IUnlockHeroShop)(object)coinUnlock;
                // The price shows only when the item and value arrays are non-empty and equal in
                // length, using the first value, so CostValue [300] gives "Unlock with 300 gems";
                // otherwise the earlier text stays.
                if(shopUnlock.CostItemIds.Length == shopUnlock.CostValue.Length && shopUnlock.CostItemIds.Length > 0)
                {
                    txtUnlockCondition.text = $"Unlock with {shopUnlock.CostValue[0]} gems";
                }
            }
            else
            {
                txtUnlockCondition.text = "Lock";
            }            
        }
        LoadData(charData);
    }

    /// <summary>
    /// Name and level appear at once and the sprites arrive when their loads finish, with a null
    /// sprite keeping the old one. The NFT parts are hidden only after both awaits complete.
    /// </summary>
    private async void LoadData(CombatSystem.Core.ICharacterData charData)
    {
        txtName.text = charData.CharacterName;
        txtLevel.text = $"Lv.{charData.SavedData.Level}";
        var sprIcon = await GraphicLoader.Instance.LoadSpriteAsync(charData.IconPath);
        if(sprIcon!=null) imgIcon.sprite = sprIcon;
        var rarityData = rarityService.GetRarityData(charData.SavedData.RarityID);
        if (rarityData != null)
        {
            var sprRarity = await GraphicLoader.Instance.LoadSpriteAsync(rarityData.HeroIconPath);
            if (sprRarity != null) imgRarity.sprite = sprRarity;
        }
        TurnOnNftUI(false);
    }

    private void LoadNftData()
    {
        TurnOnNftUI(true);

        var heroData = _heroViewModel.HeroData;
        var rarityNft = DBM.Config.nftHeroSOData.GetRarityNft(heroData.nft_data.test_nft_rarity);
        txtLevel.color = rarityNft.rarityColor;
        txtName.color = rarityNft.rarityColor;
        txtName.text = $"{_heroViewModel.CharacterData.CharacterName}#{0}"; ;
        txtLevel.text = $"Lv.{heroData.level}";
        imgNftMedal.sprite = rarityNft.iconMedal;
        imgHolderFrame.sprite = rarityNft.holderSlotAva;
        imgHolderLevel.color = Color.white;

        // The avatar turns transparent at once and opaque only after its new sprite loads, so the
        // previous avatar does not show in the meantime.
        imgNftAvatar.DOFade(0, 0);
        LoadAvaNft().Forget();
    }

    private async Cysharp.Threading.Tasks.UniTask LoadAvaNft()
    {
        var sprIcon = await GraphicLoader.Instance.LoadSpriteAsync(_heroViewModel.CharacterData.AvatarPath);
        if (sprIcon != null) imgNftAvatar.sprite = sprIcon;
        imgNftAvatar.DOFade(1, 0);
    }

    private void TurnOnNftUI(bool isOn)
    {
        imgRarity.gameObject.SetActive(!isOn);
        imgNftAvatar.gameObject.SetActive(isOn);
        imgNftMedal.gameObject.SetActive(isOn);
    }

    private void CheckNotify()
    {
        // Each unlocked load builds a fresh notifier for the current hero before enabling it.
        _handleNotifyHero = new HandleNotifyHero(_heroViewModel.CharacterData, goNotify);
        HandleNotifyHero.OnEnable();
    }

    private void OnDisable()
    {
        // Locked slots never enabled a notifier, so there is nothing to disable.
        if (_heroViewModel == null)
        {
            return;
        }

        if (HandleNotifyHero == null || HandleNotifyHero.CharacterData == null)
        {
            if (_handleNotifyHero == null)
            {
                _handleNotifyHero = new HandleNotifyHero(_heroViewModel.CharacterData, goNotify);
            }
        }

        HandleNotifyHero?.OnDisable();
    }

    /// <summary>
    /// Unlocked slots open the selection window with their view model; locked slots open the unlock
    /// window with the stored character data.
    /// </summary>
    public void OnClickChoose()
    {
        if(_heroViewModel!=null)
        {
            this.ShowWindow(UINameType.HeroSelectionWindow, new HeroSelectionWindowProperties { vmHeroInfo = _heroViewModel });
        }
        else
            this.ShowWindow(UINameType.UnlockHero, new UnlockHeroWindowProperties { CharacterData = _charDataFromLockHero });
    }
}
