/*
 * Drives one chapter card in a chapter list. ApplyData fills the name, floor progress, icon, play
 * cost, lock text and reward slots from a dungeon config and a progress record, and keeps the
 * record and rewards for later reward clicks. Clicks on the card, the play button and the reward
 * slots are passed on through UnityEvents to an outside owner, which decides selection and
 * claiming. ShowSelected animates the card between normal and selected heights, and InitShowSelect
 * sets the look at once. A reward's status comes from comparing its level with the record's
 * unlocked and claimed levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.UI;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using LevelEditor.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChapterSelectionItem: MonoBehaviour
{
   /// <summary>
   /// The two sizes differ only in height; ShowSelected and InitShowSelect switch holderTransform's
   /// sizeDelta between them.
   /// </summary>
   [SerializeField] private Vector2 normalSize = new Vector2(570.81f, 675.52f); 
   [SerializeField] private Vector2 selectedSize = new Vector2(570.81f, 769.23f);
   /// <summary>
   /// Filled with the record's unlocked level (0 when there is no record) and the config's floor
   /// count, so 3 of 10 gives "Floor 3/10".
   /// </summary>
   [SerializeField] private string chapterProgressFormat = "Floor {0}/{1}";
   [SerializeField] private Color textPlayCostAvailable = Color.white;
   [SerializeField] private Color textPlayCostNotAvailable = Color.red;
   [SerializeField] private string textRewardNormal = "Rewards";
   [SerializeField] private string textRewardUnlocked = "Rewarded";
   /// <summary>
   /// {0} is the clicked reward's ModeLevel; TweenFadeLockReward shows this text briefly when an
   /// unavailable reward is clicked.
   /// </summary>
   [SerializeField] private string textRewardLocked = "Complete <color=#DC8010>Floor {0}</color> to claim the Reward";
   
   
   [SerializeField] RectTransform holderTransform;
   [SerializeField] GameObject highlightObject;
   [SerializeField] RawImage imageChapter;
   [SerializeField] TMP_Text textChapterName;
   [SerializeField] TMP_Text textChapterProgress;
   [SerializeField] TMP_Text textLockStatus;
   
   [SerializeField] Transform rewardItemHolder;
   /// <summary>
   /// Fixed pool of reward slots; ShowRewards fills them in order and hides any slot beyond the
   /// number of rewards.
   /// </summary>
   [SerializeField] ChapterRewardItem[] rewardItems;
   [SerializeField] private Button button;
   [SerializeField] private Button buttonPlay;
   [SerializeField] TMP_Text textPlayCost;
   [SerializeField] TMP_Text textRewardStatus;
   
   /// <summary>
   /// Set by ApplyData; decides whether selecting the card grows it and shows the play button.
   /// </summary>
   private bool isUnlocked;
   private Tween tweenExpand;
   /// <summary>
   /// Cached so the fade sequence can restore the right status text after showing the lock message.
   /// </summary>
   private bool isAllRewardClaimed;
   /// <summary>
   /// Cancelling this stops a running fade sequence; each new sequence replaces it with a fresh
   /// source.
   /// </summary>
   private CancellationTokenSource tweenShowRewardTokenSource;
   
   
   public UnityEvent<ChapterSelectionItem> onSelected { get; set; } = new UnityEvent<ChapterSelectionItem>();
   public UnityEvent<ChapterSelectionItem> onPlay { get; set; } = new UnityEvent<ChapterSelectionItem>();
   public UnityEvent<ChapterSelectionItem> onSelectedInit { get; set; } = new UnityEvent<ChapterSelectionItem>();
   /// <summary>
   /// Raised on every reward slot click, whatever the reward's status; the listener decides whether
   /// a claim happens.
   /// </summary>
   public UnityEvent<ChapterSelectionItem, ChapterRewardItem> onClaimReward { get; set; } = new UnityEvent<ChapterSelectionItem, ChapterRewardItem>();
   
   private float expandDuration = 0.3f;
   public IDungeonConfig DungeonConfig { get; private set; }
   private IEnumerable<IDungeonRewardConfig> rewardConfig;
   /// <summary>
   /// Kept from ApplyData for reward clicks; when null, every reward reads as Unavailable.
   /// </summary>
   private IDungeonProgress historyRecord;
   
   /// <summary>
   /// Put on the chapter image while the card is unselected and removed (set to null) while it is
   /// selected.
   /// </summary>
   [SerializeField] private Material imageMaterialOrigin;
   public Button BtnPlay => buttonPlay;
   public Transform RewardHolder => rewardItemHolder;
   
   private bool isSelecting;

   IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();

   /// <summary>
   /// Listeners are added here and removed in OnDestroy, so rewardItems must hold the same slots at
   /// both times.
   /// </summary>
   private void Awake()
   {
      button.onClick.AddListener(OnSelectClicked);
      buttonPlay.onClick.AddListener(OnPlayClicked);
      foreach (var c in rewardItems)
      {
         c.onClick.AddListener(OnRewardItemClicked);
      }
   }

   private void OnDestroy()
   {
      button.onClick.RemoveListener(OnSelectClicked);
      buttonPlay.onClick.RemoveListener(OnPlayClicked);
      foreach (var c in rewardItems)
      {
         c.onClick.RemoveListener(OnRewardItemClicked);
      }
   }

   private void OnSelectClicked()
   {
      onSelected?.Invoke(this);
   }

   
   private void OnPlayClicked()
   {
      onPlay?.Invoke(this);
   }

   /// <summary>
   /// async void, started by ApplyData without waiting, so the texture may arrive after the rest of
   /// the card is set. Errors are logged rather than thrown, and a null texture leaves the current
   /// image in place.
   /// </summary>
   private async void ApplyImageTexture()
   {
      try
      {
         var texture = await LoadImage(DungeonConfig.IconPath);
         if (texture == null)
         {
            return;
         }

         imageChapter.texture = texture;
      }
      catch (Exception e)
      {
         Debug.LogError(e);
      }
   }

   /// <summary>
   /// Redraws only the reward slots; the stored config, record and reward status text stay as they
   /// were.
   /// </summary>
   public void RefreshRewards(IEnumerable<IDungeonRewardConfig> rewards, IDungeonProgress record)
   {
      
      ShowRewards(rewards, record);
   }

   /// <summary>
   /// Always resets the card to its unselected look: normal size, with the play button and
   /// highlight hidden.
   /// </summary>
   public void ApplyData(IDungeonConfig config, IDungeonProgress record, IEnumerable<IDungeonRewardConfig> rewards, bool unlocked,string lockReason, bool enoughResource)
   {
      DungeonConfig = config;
      
      historyRecord = record;
      rewardConfig = rewards;
      
      ApplyImageTexture();
      textChapterName.text = DungeonConfig.Name;
      textChapterProgress.text = string.Format(chapterProgressFormat, record?.UnlockedLevel ?? 0, config.FloorNum);
       
      
      ShowRewards(rewards, record);

      holderTransform.sizeDelta = normalSize;
      buttonPlay.gameObject.SetActive(false);
      highlightObject.SetActive(false);
      
      textPlayCost.text = config.PlayCostItemAmount.ToString();
      textPlayCost.color = enoughResource ? textPlayCostAvailable : textPlayCostNotAvailable;
      
      
      isUnlocked = unlocked;
      // The lock text shows only for locked chapters.
      textLockStatus.gameObject.SetActive(!unlocked);
      if (!unlocked)
      {
         textLockStatus.text = string.Format(lockReason);
      }

      // A running fade is cancelled and the status text is made fully opaque again, because the
      // cancelled fade may have stopped partway.
      if (tweenShowRewardTokenSource != null)
      {
         tweenShowRewardTokenSource.Cancel();
         var color = textRewardStatus.color;
         color.a = 1;
         textRewardStatus.color = color;
      }
      
      isAllRewardClaimed = CheckIfAllRewardClaimed(rewards, record); 
      textRewardStatus.text = isAllRewardClaimed ? textRewardUnlocked : textRewardNormal;
   }

   /// <summary>
   /// Starts true and ANDs in each reward's check, so an empty reward list counts as all claimed.
   /// </summary>
   private bool CheckIfAllRewardClaimed(IEnumerable<IDungeonRewardConfig> rewards, IDungeonProgress record)
   {
      var cValue = true;
      foreach (var reward in rewards)
      {
         cValue &= GetRewardStatus(reward, record) == RewardUnlockStatus.Claimed;
      }

      return cValue;
   }

   /// <summary>
   /// Any running size tween is killed first, so two tweens never fight over the holder size.
   /// Selecting grows the card to selectedSize only when it is unlocked (a locked card stays at
   /// normalSize) and reveals the play button and highlight only when the tween ends. Deselecting
   /// hides them at once and then shrinks the card.
   /// </summary>
   public void ShowSelected(bool value)
   {
      isSelecting = value;
      if (tweenExpand != null)
      {
         tweenExpand.Kill();
      }
      
      if (value)
      {
         tweenExpand = holderTransform.DOSizeDelta(isUnlocked? selectedSize : normalSize, expandDuration)
            .OnComplete(() =>
            {
               buttonPlay.gameObject.SetActive(isUnlocked);
               highlightObject.gameObject.SetActive(true);
               imageChapter.material = null;
            });
      }
      else
      {
         buttonPlay.gameObject.SetActive(false);
         highlightObject.gameObject.SetActive(false);
         imageChapter.material = imageMaterialOrigin;
         tweenExpand = holderTransform.DOSizeDelta(normalSize, expandDuration);
      }
   }

   /// <summary>
   /// Sets the selected or unselected look at once, without a tween.
   /// </summary>
   public void InitShowSelect(bool value)
   {
      isSelecting = value;
      if (value)
      {
         holderTransform.sizeDelta = selectedSize;
         buttonPlay.gameObject.SetActive(isUnlocked);
         highlightObject.gameObject.SetActive(true);
         imageChapter.material = null;
      }
      else
      {
         buttonPlay.gameObject.SetActive(false);
         highlightObject.gameObject.SetActive(false);
         imageChapter.material = imageMaterialOrigin;
         holderTransform.sizeDelta = normalSize;
      }
   }


   /// <summary>
   /// Slot i shows reward i; slots past the reward count, or whose reward is null, are hidden.
   /// Count and ElementAt run for each slot, so rewards is enumerated again for every slot.
   /// </summary>
   private void ShowRewards(IEnumerable<IDungeonRewardConfig> rewards, IDungeonProgress record)
   {
      for (int i = 0; i < rewardItems.Length; i++)
      {
         if (i >= rewards.Count())
         {
            rewardItems[i].gameObject.SetActive(false); continue;
         }
         
         var reward = rewards.ElementAt(i);

         if (reward == null)
         {
            rewardItems[i].gameObject.SetActive(false);
            continue;
         }


         string rarityIcon = "";
         string iconPath = "";
         int rewardCount = 0;

         // A reward may define item rewards or equipment rewards but not both; only the first
         // entry of the chosen kind is shown, with its matching value.
         if (reward.FirstRewards?.Count() > 0 && reward.FirstRewardEquipments?.Count() > 0)
         {
            throw new SystemException("Unaccepted reward config");
         }
         
         if (reward.FirstRewards.Count() > 0)
         {
            var item = ContentManager.Instance.GetGameItem(reward.FirstRewards.ElementAt(0));
            // For items, a missing rarity entry gives an empty rarity icon path.
            rarityIcon = rarityService.GetRarityData((int)item.Rarity)?.EquipIconPath ?? string.Empty;
            iconPath = item.IconPath;
            rewardCount = reward.FirstRewardValues.ElementAt(0);
         }
         else if(reward.FirstRewardEquipments.Count() > 0)
         {
            var equipment = ContentManager.Instance.GetEquipmentData(reward.FirstRewardEquipments.ElementAt(0));
            rarityIcon = rarityService.GetRarityData((int)equipment.Rarity).EquipIconPath;
            iconPath = equipment.IconPath;
            rewardCount = reward.FirstRewardEquipmentValues.ElementAt(0);
         }

         // If neither list has entries, the slot still shows, with empty paths and a count of 0.
         rewardItems[i].SetData(rarityIcon, iconPath, rewardCount, reward, GetRewardStatus(reward, record));
         rewardItems[i].gameObject.SetActive(true);
      }
   }


   /// <summary>
   /// The checks run in order, so Claimed overrides Unlocked. With reward level 5 and unlocked
   /// level 7: claimed up to 3 gives Unlocked, and claimed up to 5 gives Claimed.
   /// </summary>
   private RewardUnlockStatus GetRewardStatus(IDungeonRewardConfig reward, IDungeonProgress record)
   {
      if (record == null)
      {
         return RewardUnlockStatus.Unavailable;
      }
      
      var status = RewardUnlockStatus.Unavailable;
      if (reward.ModeLevel <= record.UnlockedLevel)
      {
         status = RewardUnlockStatus.Unlocked;
      }

      if (record.MaxLeveLRewardClaimed >= reward.ModeLevel)
      {
         status = RewardUnlockStatus.Claimed;
      }

      return status;
   }


   /// <summary>
   /// Exceptions from the loader pass on to ApplyImageTexture, which logs them.
   /// </summary>
   private async Task<Texture> LoadImage(string path)
   {
      try
      {
         var texture = await GraphicLoader.Instance.LoadTextureAsync(path);
         return texture;
      }
      catch (Exception e)
      {
         throw e;
      }
   }

   /// <summary>
   /// An unavailable reward first shows the lock message. The claim event is raised in every case,
   /// and then the status is read again from the stored record. If the reward now reads as Claimed,
   /// the all-claimed flag and the status text are recomputed.
   /// </summary>
   private void OnRewardItemClicked(ChapterRewardItem item)
   {
      if (GetRewardStatus(item.RewardConfig, historyRecord) == RewardUnlockStatus.Unavailable)
      {
         var level = item.RewardConfig.ModeLevel;
         TweenFadeLockReward(level);
      }
      
      onClaimReward?.Invoke(this, item);

      if (GetRewardStatus(item.RewardConfig, historyRecord) == RewardUnlockStatus.Claimed)
      {
         isAllRewardClaimed = CheckIfAllRewardClaimed(rewardConfig, historyRecord); 
         textRewardStatus.text = isAllRewardClaimed ? textRewardUnlocked : textRewardNormal;
      }
   }
   
   

   /// <summary>
   /// async void; each call cancels the previous sequence so the messages never overlap. It fades
   /// the text out over 0.3 s, shows the lock text for the level, fades it in, holds it for 1.5 s,
   /// then fades back to the normal or claimed text. On cancellation the empty catch ends the
   /// sequence and leaves the alpha where it stopped; ApplyData sets it back to 1.
   /// </summary>
   private async void TweenFadeLockReward(int level)
   {
      if (tweenShowRewardTokenSource != null)
      {
         tweenShowRewardTokenSource.Cancel();
      }
      tweenShowRewardTokenSource = new CancellationTokenSource();
      
      try
      {
         await textRewardStatus.DOFade(0, 0.3f)
            .ToUniTask(cancellationToken: tweenShowRewardTokenSource.Token);
         
         textRewardStatus.text = string.Format(textRewardLocked, level);
         
         await textRewardStatus.DOFade(1, 0.3f)
            .ToUniTask(cancellationToken: tweenShowRewardTokenSource.Token);

         await UniTask.Delay(1500, false, PlayerLoopTiming.Update, tweenShowRewardTokenSource.Token);
      
         await textRewardStatus.DOFade(0, 0.3f)
            .ToUniTask(cancellationToken: tweenShowRewardTokenSource.Token);
         
         textRewardStatus.text =  isAllRewardClaimed ? textRewardUnlocked : textRewardNormal;
         await textRewardStatus.DOFade(1, 0.3f)
            .ToUniTask(cancellationToken: tweenShowRewardTokenSource.Token);
      }
      catch (Exception)
      {
         
      }
   }
}
