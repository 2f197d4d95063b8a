/*
 * Fills a reward cell from two sprite paths, a count, an optional config and an optional unlock
 * status, and reports clicks through onClick with the item itself, so listeners can read
 * RewardConfig. SetData sets the count text and status markers at once, then loads the frame
 * sprite and the icon sprite one after the other through GraphicLoader. A skipped or failed load
 * leaves the current sprite in place.
 */
using System;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using LevelEditor.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// A chapter (or ranking) reward: icon in its rarity frame, count, and whether it is locked, claimable or claimed.
public class ChapterRewardItem : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private Image imgRarity;
    [SerializeField] private Image imgIcon;
    [SerializeField] private TMP_Text txtCount;
    [SerializeField] private GameObject objLocked;
    [SerializeField] private GameObject objClaimable;
    [SerializeField] private GameObject objClaimed;

    public UnityEvent<ChapterRewardItem> onClick = new UnityEvent<ChapterRewardItem>();

    public IDungeonRewardConfig RewardConfig { get; private set; }

    private void Awake()
    {
        if (button != null) button.onClick.AddListener(OnClicked);
    }

    private void OnDestroy()
    {
        if (button != null) button.onClick.RemoveListener(OnClicked);
    }

    public async void SetData(string rarityIconPath, string iconPath, int count,
        IDungeonRewardConfig rewardConfig = null, RewardUnlockStatus? status = null)
    {
        RewardConfig = rewardConfig;
        if (txtCount != null) txtCount.text = count.FormatTokenSemicolon();
        // With a null status none of the three markers is shown, because a null nullable enum
        // compares unequal to every value.
        if (objLocked != null) objLocked.SetActive(status == RewardUnlockStatus.Unavailable);
        if (objClaimable != null) objClaimable.SetActive(status == RewardUnlockStatus.Unlocked);
        if (objClaimed != null) objClaimed.SetActive(status == RewardUnlockStatus.Claimed);
        var frame = await LoadSprite(rarityIconPath);
        // The object can be destroyed while the load is awaited, and Unity's overloaded null check
        // then ends the method before it touches its images.
        if (this == null) return;
        if (frame != null && imgRarity != null) imgRarity.sprite = frame;
        var icon = await LoadSprite(iconPath);
        if (this == null) return;
        if (icon != null && imgIcon != null) imgIcon.sprite = icon;
    }

    private void OnClicked()
    {
        onClick.Invoke(this);
    }

    private static async UniTask<Sprite> LoadSprite(string path)
    {
        // An empty path or a missing loader returns null without trying, so the caller keeps the
        // sprite it has.
        if (string.IsNullOrEmpty(path) || GraphicLoader.Instance == null) return null;
        try
        {
            return await GraphicLoader.Instance.LoadSpriteAsync(path);
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[ChapterRewardItem] cannot load '{path}': {e.Message}");
            return null;
        }
    }
}
