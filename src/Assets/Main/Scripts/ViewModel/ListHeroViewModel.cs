/*
 * Holds the player's cached hero list and the currently selected hero for the UI, and applies
 * equipment changes to that cache. The cache fills lazily: the first read of DictCachedHero starts
 * a server fetch of the first page of heroes. SelectedHero also resolves lazily from the hero id
 * kept in user storage and waits for that fetch when needed. Equip, unequip, level-up and
 * rarity-up calls go to the server first, then patch the cached hero data, notify listeners and
 * dispatch a ChangeEquip event where relevant. Every async flow shares the _isFetchingCacheHero
 * and _isTryingSetSelectedHero flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using static DBM.Config;
using Game.Core;
using Game.Context;
using Game.Model;
using Game.Runtime;
using Newtonsoft.Json;
using UI;
using UnityEngine;
using Utilities;

[Serializable]
public class ListHeroViewModel : ViewModel
{
    private HeroInfoViewModel _selectedHero;

    /// <summary>
    /// Reading this while nothing is selected starts TrySetSelectedHero in the background and
    /// returns null for now, so bound views get the hero later through the property change.
    /// </summary>
    public HeroInfoViewModel SelectedHero
    {
        get
        {
            if (_selectedHero == null && !_isTryingSetSelectedHero)
                TrySetSelectedHero().Forget(); 

            return _selectedHero;
        }
        set
        {
            var previousHero = _selectedHero;
            // When SetField reports no change, the subscription and the stored id are left as they
            // are.
            if (!SetField(ref _selectedHero, value)) return;

            if (previousHero != null)
                previousHero.PropertyChanged -= SelectedHeroOnPropertyChanged;

            // Keeps the stored selected id in step with the selection. It is 0 when the selection
            // is null or has no HeroData. Only the in-memory storage object is written here;
            // ClearSelectedHero is the path that calls Save.
            Factory<StorageType, IStorage>.Get<StorageUserInfo>().Get().SelectedHeroId =
                _selectedHero is { HeroData: not null } ? _selectedHero.HeroData.id : 0;

           

            if (_selectedHero != null)
                _selectedHero.PropertyChanged += SelectedHeroOnPropertyChanged;
        }
    }

    /// <summary>
    /// Shared by every instance because it is static.
    /// </summary>
    private static CancellationTokenSource fetchListHeroTokenSource;
    private CancellationTokenSource levelUpHeroTokenSource;
    private CancellationTokenSource rarityUpHeroTokenSource;

    /// <summary>
    /// Guard so that repeated SelectedHero reads during one resolution start only one
    /// TrySetSelectedHero.
    /// </summary>
    private bool _isTryingSetSelectedHero = false;
    /// <summary>
    /// True while InitCacheHeroes is in flight. TrySetSelectedHero waits on it before it looks the
    /// hero up again.
    /// </summary>
    private bool _isFetchingCacheHero = false;

    private Dictionary<int, HeroInfoViewModel> _dictCachedHero;

    /// <summary>
    /// Keyed by the server hero id. The first read returns an empty dictionary and starts
    /// InitCacheHeroes without awaiting it, so entries arrive later and are announced by AddHeroes.
    /// </summary>
    public Dictionary<int, HeroInfoViewModel> DictCachedHero
    {
        get
        {
            if (_dictCachedHero != null)
                return _dictCachedHero;
            _dictCachedHero = new Dictionary<int, HeroInfoViewModel>();
            InitCacheHeroes().Forget();
            return _dictCachedHero;
        }
    }
    /// <summary>
    /// Server-side hero count, which can exceed what is cached. For example, a total of 25 still
    /// leaves at most 10 entries after InitCacheHeroes.
    /// </summary>
    public int totalHero = 0;

    public HeroDataModel GetHero(int characterId)
    {
        // Matches on ingame_id, not on the dictionary key. First throws InvalidOperationException
        // when no cached hero has that ingame_id.
        return DictCachedHero.Where(x => x.Value.HeroData.ingame_id == characterId) .Select(x => x.Value.HeroData).First();
    }

    private void SelectedHeroOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Relays any change inside the selected hero as a change named after this handler, so
        // listeners of this view model hear about it.
        OnPropertyChanged(nameof(SelectedHeroOnPropertyChanged));
    }

    public void ClearSelectedHero()
    {
        Factory<StorageType, IStorage>.Get<StorageUserInfo>().Get().SelectedHeroId = 0;
        Factory<StorageType, IStorage>.Get<StorageUserInfo>().Save();
        // Setting the cache to null makes the next DictCachedHero read build a new dictionary and
        // fetch again.
        _dictCachedHero = null;
    }

    public async UniTask FetchSelectedHero()
    {
        int selectedId = Factory<StorageType, IStorage>.Get<StorageUserInfo>().Get().SelectedHeroId;
        // A stored id of 0 means nothing was selected, so the else branch loads the list and picks
        // its first hero.
        if (selectedId != 0)
        {
            try
            {
                var data = await APIGame.GetHero(selectedId);
                if (data != null)
                {
                    //Kiểm tra xem có phải là heroes của mình hay không
                    if (data.owner_id == APIManager.Data.VmMyInfo.MyInfo.id)
                    {
                        AddHeroes(new List<HeroDataModel>()
                        {
                            data
                        });
                        // AddHeroes has just put this id into the cache, so the indexer cannot
                        // miss here.
                        this.SelectedHero = DictCachedHero[data.id];
                    }
                    else
                        this.SelectedHero = DictCachedHero.Values.FirstOrDefault();
                    return;
                }

                this.SelectedHero = DictCachedHero.Values.FirstOrDefault();
            }
            catch (Exception e)
            {
                e.ShowConfirm("Can not get hero information");
            }
        }
        else
        {
            // The field is assigned directly so the lazy getter does not start a second fetch. The
            // awaited load then makes FirstOrDefault see the first page.
            _dictCachedHero = new Dictionary<int, HeroInfoViewModel>();
            await InitCacheHeroes();
            this.SelectedHero = DictCachedHero.Values.FirstOrDefault();
        }
              
    }

    private async UniTask InitCacheHeroes()
    {
        // Set before the first await, so a caller that triggered this through the lazy getter
        // already sees the flag when control returns.
        _isFetchingCacheHero = true;
        try
        {
            // Only the first page of 10 heroes is requested.
            var heroData = await APIGame.GetUserListHeroes(0, 10);
            var heroesData = heroData.data;
            totalHero = heroData.total;
            AddHeroes(heroesData);
        }
        finally
        {
            // Cleared in finally so TrySetSelectedHero's wait ends even when the request throws.
            _isFetchingCacheHero = false;
        }
    }

    public void AddHeroes(List<HeroDataModel> heroesData)
    {
        foreach (var element in heroesData)
        {
            // An existing entry keeps its HeroInfoViewModel instance and only gets new data, so
            // references held elsewhere, such as SelectedHero, stay valid. When the input repeats
            // an id, the last item wins.
            if (DictCachedHero.ContainsKey(element.id))
                DictCachedHero[element.id].HeroData = element;
            else
                DictCachedHero.Add(element.id, new HeroInfoViewModel { HeroData = element });
        }

        OnPropertyChanged(nameof(AddHeroes));
    }

    public async UniTask ReloadHeroList()
    {
        DictCachedHero.Clear();
        await InitCacheHeroes();
        // Clearing replaced every instance, so the selection is re-pointed to the reloaded object
        // for the same id. If that id is not in the reloaded page, the old instance stays
        // selected. This reads HeroData.id, so the selected hero must have data.
        if (_selectedHero != null && DictCachedHero.TryGetValue(_selectedHero.HeroData.id, out var reloaded))
            SelectedHero = reloaded;
        OnPropertyChanged(nameof(ReloadHeroList));
    }

    public void Clear()
    {
        // Going through the setter also unsubscribes from the old hero and writes 0 as the stored
        // selected id.
        this.SelectedHero = null;
        DictCachedHero.Clear();
        OnPropertyChanged(nameof(Clear));
    }

    public void ChangeValueDictCachedHero(HeroDataModel heroData)
    {
        // Same merge as AddHeroes for a single hero, but it raises no property change.
        if(DictCachedHero.ContainsKey(heroData.id))
            DictCachedHero[heroData.id].HeroData = heroData;
        else DictCachedHero.Add(heroData.id, new HeroInfoViewModel { HeroData = heroData });
    }

    private async UniTask TrySetSelectedHero()
    {
       if(_isTryingSetSelectedHero) return;
        
      _isTryingSetSelectedHero = true;
        int selectedId = Factory<StorageType, IStorage>.Get<StorageUserInfo>().Get().SelectedHeroId;

        // On a first access this read can start InitCacheHeroes, which sets _isFetchingCacheHero
        // before returning, so the wait below covers that fetch.
        bool checkIfContainKey = DictCachedHero.ContainsKey(selectedId);
        if (checkIfContainKey)
        {
            this.SelectedHero = DictCachedHero[selectedId];
        }
        else
        {
            // UniTask.WaitUntil polls the condition each frame. It waits for the player's own
            // info, which the ownership check needs, and for any cache fetch to finish. Example:
            // stored id 42 and an empty cache means wait, then find 42 after the first page loads.
            await UniTask.WaitUntil(() =>
            {
                return APIManager.Data.VmMyInfo.MyInfo != null && !_isFetchingCacheHero;
            });

            checkIfContainKey = DictCachedHero.ContainsKey(selectedId);
            if (checkIfContainKey)
            {
                this.SelectedHero = DictCachedHero[selectedId];
            }
            else
            {
                HeroDataModel data = null;
                // The server is asked only for a positive id; 0 or below falls through to the
                // first cached hero.
                if (selectedId > 0)
                {
                    data = await APIGame.GetHero(selectedId);
                }

                if (data != null)
                {
                    //Kiểm tra xem có phải là heroes của mình hay không
                    if (data.owner_id == APIManager.Data.VmMyInfo.MyInfo.id)
                    {
                        AddHeroes(new List<HeroDataModel>()
                        {
                            data
                        });
                        this.SelectedHero = DictCachedHero[data.id];

                    }
                    else this.SelectedHero = DictCachedHero.Values.FirstOrDefault();
                }
                else
                    this.SelectedHero = DictCachedHero.Values.FirstOrDefault();
            }
        }

        // Reset here so a later null selection can start a new attempt.
        _isTryingSetSelectedHero = false;
    }

    private bool CheckIsWeaponItem(EquipmentType type)
    {
        // Weapons are refused here. The toast is shown and the loading screen is hidden in this
        // method because callers return right after a true result.
        if (type == EquipmentType.Weapon)
        {
            ToastNew.Show("Can not equip Weapon! You only can swap weapon", 1.5f);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds fake NFT heroes from the configured test list and keys them by ingame_id. It writes
    /// to _dictCachedHero directly, so the cache must already exist.
    /// </summary>
    private void TestMockUpNftHeroData()
    {
        // Each hero gets the same nftTempStat list instance, with ids 1 to 3.
        List<HeroSOData> listHeroNft = HeroCollectionConfig.TestListHeroNft;

        List<NftBonusStatDataModel> nftTempStat = new();

        for (int i = 0; i < 3; i++)
        {
            nftTempStat.Add(new NftBonusStatDataModel()
            {
                id = i + 1,
                value = UnityEngine.Random.Range(0, 1),
            });
        }

        for (int i = 0; i < listHeroNft.Count; i++)
        {
            HeroSOData heroSoData = listHeroNft[i];
            HeroDataModel heroDataModel = new HeroDataModel
            {
                id = UnityEngine.Random.Range(0, 1000),
                ingame_id = heroSoData.heroData.CharID,
                hero_class = heroSoData.heroData.CharacterClass.ToString(),
                hero_type = heroSoData.heroData.CharacterType.ToString(),
                level = 1,
                rarity = 1,
                equipped = new List<HeroEquipmentDataModel>(),
                nft_data = new NftDataModel()
                {
                    test_nft_rarity = UnityEngine.Random.Range(0,4),
                    statsTemp = nftTempStat,
                    passive_skill_ids = new List<int>()
                    {
                        12
                    }
                },
                isTestHero = true
            };


            _dictCachedHero.Add(heroDataModel.ingame_id,
                new HeroInfoViewModel { HeroData = heroDataModel }
            );
        }
    }

    /// <summary>
    /// Verify item equipped with old item is the current equipped item 
    /// </summary>
    private void VerifyItemIsEquipped(EquipmentDataModel oldEquip, EquipmentDataModel newEquip)
    {
        // For weapons, each hero's first weapon entry is checked. A hero whose weapon has another
        // id is skipped. The first match is replaced with the upgraded item and the method
        // returns.
        if (oldEquip.equipment_type == EquipmentType.Weapon)
        {
            foreach (var element in DictCachedHero.Values)
            {
                var listHero = element.HeroData.equipped;
                for (int i = 0; i < listHero.Count; i++)
                {
                    var item = listHero[i];
                    if (item.equipment_type == EquipmentType.Weapon)
                    {
                        if (item.id != oldEquip.id) break;
                        listHero[i] = new HeroEquipmentDataModel(element.HeroData.id, newEquip);
                        element.HeroData.equipped = listHero;
                        return;
                    }
                }
            }
        }
        else if (SelectedHero.HeroData.equipped.Exists(x => x.equipment.id.Equals(oldEquip.id)))
        {
            var listEquip = new List<HeroEquipmentDataModel>();
            foreach (var element in DictCachedHero.Values)
            {
                listEquip = element.HeroData.equipped;
                for (int i = 0; i < listEquip.Count; i++)
                {
                    if (listEquip[i].equipment_type == oldEquip.equipment_type)
                    {
                        listEquip[i] = new HeroEquipmentDataModel(element.HeroData.id, newEquip);
                        break;
                    }
                }

                element.HeroData.equipped = listEquip;
            }
        }
    }

    public async UniTask PostEquipItem(EquipmentDataModel newEquipData, Action callBack = null)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            if (CheckIsWeaponItem(newEquipData.equipment_type))
                return;
            
            // Read before the server call so the event can report which item this slot held
            // before.
            int currIndex = SelectedHero.HeroData.equipped.FindIndex(x => x.equipment_type.Equals(newEquipData.equipment_type));

            await APIManager.Data.EquipmentViewModel.PostEquipItem(SelectedHero.HeroData.id, newEquipData.id);

            ChangeEquipEventData changeEquipment;

            if (currIndex != -1)
            {
                var currItem = SelectedHero.HeroData.equipped[currIndex];
                // The event carries the new item id and the replaced entry's id, or -1 when the
                // slot was empty.
                changeEquipment = new ChangeEquipEventData(newEquipData.id, currItem.id);
            }
            else
            {
                changeEquipment = new ChangeEquipEventData(newEquipData.id, -1);
            }


            var listEquipmentWillReplaced = new List<HeroEquipmentDataModel>();

            //fist value: Id hero, second: list item
            foreach (var (key, value) in DictCachedHero)
            {
                listEquipmentWillReplaced = value.HeroData.equipped;

                var indexEquipItem =
                    listEquipmentWillReplaced.FindIndex(x => x.equipment_type == newEquipData.equipment_type);

               
                    if (indexEquipItem != -1)
                    {
                        listEquipmentWillReplaced[indexEquipItem] = new HeroEquipmentDataModel(value.HeroData.id, newEquipData);
                    }
                    else
                    {
                        listEquipmentWillReplaced.Add(new HeroEquipmentDataModel(value.HeroData.id, newEquipData));
                    }

                value.HeroData.equipped = listEquipmentWillReplaced;
                value.HeroDataOnPropertyChanged();
            }

            // The event is posted only after the server call and the cache update succeed. Any
            // exception skips it and goes to ShowException.
            APIEventManager.Dispatcher.PostEvent(EventID.ChangeEquip, changeEquipment);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            callBack?.Invoke();
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            e.ShowException();
        }
    }

    public async UniTask PostUnEquipItem(EquipmentDataModel equipNeedUnWear, Action callBack = null)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            if (CheckIsWeaponItem(equipNeedUnWear.equipment_type))
                return;
            
            var indexItemEquippedHadSelectedType = SelectedHero.HeroData.equipped.FindIndex(x => x.equipment_type.Equals(equipNeedUnWear.equipment_type));

            // A hero with no item of this type has nothing to remove, so the server is not called.
            if(indexItemEquippedHadSelectedType == -1)
            {
                ToastNew.Show("Can not un equip empty slot", 1.5f);
                UIPetopiaExtionsion.HideApiLoadingScreen(this);
                return;
            }

            await APIManager.Data.EquipmentViewModel.PostUnequipItem(SelectedHero.HeroData.id, equipNeedUnWear.id);
            var listEquipmentWillReplaced = new List<HeroEquipmentDataModel>();

            //fist value: Id hero, second: list item
            foreach (var (key, value) in DictCachedHero)
            {
                listEquipmentWillReplaced = value.HeroData.equipped;

                // Removes only the first entry of the type in each cached hero's list.
                for (int i = 0; i < listEquipmentWillReplaced.Count; i++)
                {
                    if (listEquipmentWillReplaced[i].equipment_type == equipNeedUnWear.equipment_type)
                    {
                        listEquipmentWillReplaced.RemoveAt(i);                       
                        break;
                    }
                }

                value.HeroData.equipped = listEquipmentWillReplaced;
                value.HeroDataOnPropertyChanged();
            }
     
            // -1 stands in the second slot, the same place PostEquipItem uses for an empty slot.
            ChangeEquipEventData changeEquipment = new ChangeEquipEventData(equipNeedUnWear.id, -1);

            APIEventManager.Dispatcher.PostEvent(EventID.ChangeEquip, changeEquipment);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            callBack?.Invoke();
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            e.ShowException();
        }
    }

    public async UniTask PostLevelUpItem(EquipmentDataModel itemEquip, Action<EquipmentDataModel> callBack)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            EquipmentDataModel equipLevelUpData =
                await APIManager.Data.EquipmentViewModel.PostLevelUpItem(itemEquip.id);
            // The player's info is fetched again after the level-up and before the cache is
            // patched. callBack must not be null, or the call throws and ends in ShowException.
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            VerifyItemIsEquipped(itemEquip, equipLevelUpData);
            callBack(equipLevelUpData);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            e.ShowException();
        }
    }

    public async UniTask PostUpgradeRarityItem(EquipmentDataModel itemEquip, List<int> burnMatList,
        Action<EquipmentDataModel> callBack)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            EquipmentDataModel equipUpgradeRarityData =
                await APIManager.Data.EquipmentViewModel.PostRarityUpItem(itemEquip.id, burnMatList);
            // Reloads the first 50 equipment entries before the cached hero items are updated with
            // the new rarity data.
            await APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50);
            VerifyItemIsEquipped(itemEquip, equipUpgradeRarityData);
            callBack(equipUpgradeRarityData);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            e.ShowException();
        }
    }
}
