/*
 * Plays a box-opening Spine animation, then reveals the rewards in a grid. When properties are
 * set, the skeleton asset is chosen from the rarity data first, then an explicit asset, then the
 * default, and its animation starts. Meanwhile SetScroll builds the reward cells at zero scale.
 * When the animation completes, Complete shows the reward part and waits until loadingRewards
 * clears. It then pops each cell in while scrolling toward its row. CloseClick does nothing until
 * that loop has finished and set canClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using Doozy.Engine.Soundy;
using DG.Tweening;
using deVoid.UIFramework;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BoxOpenProperties : WindowProperties
{
	public IRarityData rarityData;
	public IEnumerable<KeyValuePair<int, int>> items;
	public IEnumerable<KeyValuePair<int, int>> equipments;
	public IEnumerable<int> heroes;
	public SkeletonDataAsset boxOpen;
	public Action onComplete;

	public BoxOpenProperties()
	{
		
	}

	public BoxOpenProperties(SkeletonDataAsset boxOpen, Action onComplete)
	{
		this.boxOpen = boxOpen;
		this.onComplete = onComplete;
	}

	public BoxOpenProperties(IRarityData rarityData, Action onComplete)
	{
		this.rarityData = rarityData;
		this.onComplete = onComplete;
	}
}

public class BoxOpenPanel : AWindowController<BoxOpenProperties>
{
    [SerializeField]
    private GameObject partBox;
    [SerializeField]
    private GameObject partReward;

    [SerializeField]
    private RewardCell rewardItemPrefab;

    [SerializeField]
    private Transform container;

    [SerializeField]
    private SkeletonGraphic skel;

    [SerializeField]
    private Transform tapToClose;

    [SerializeField]
    private Transform title;

    [SerializeField]
    private ScrollRect scrollRect;
    
    [SerializeField]
    private Button btnClose;

    [SerializeField]
    private GridLayoutGroup gridLayout;

    [SerializeField]
    private SkeletonDataAsset defaultAsset;

    private List<RewardCell> rewards = new List<RewardCell>();
    /// <summary>
    /// Cleared in SetScroll and set only at the end of Complete, so the close button works only
    /// after the reveal.
    /// </summary>
    private bool canClose;
    private int count;
    /// <summary>
    /// True while SetScroll is still awaiting cell setup; Complete waits on it before revealing.
    /// </summary>
    private bool loadingRewards;

    protected override void AddListeners()
    {
	    btnClose.onClick.AddListener(CloseClick);
    }

    protected override void RemoveListeners()
    {
	    btnClose.onClick.RemoveListener(CloseClick);
    }

    private void CloseClick()
    {
	    if (canClose)
	    {
		    UI_Close();
	    }
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        if (Properties.rarityData != null)
        {
	        OpenBox(Properties.rarityData);
        }
        else if (Properties.boxOpen != null)
        {
	        OpenBox(Properties.boxOpen);
        }
        else
		{
			OpenBox(defaultAsset);
        }
        // SetScroll is async void, so it returns at its first await, and the cells keep loading
        // while the box animation plays.
        SetScroll();
        partBox.SetActive(true);
        partReward.SetActive(false);                                                             
    }
    
    public void OpenBox(IRarityData rarityData)
    {
	    skel.skeletonDataAsset = rarityData.boxOpen;
	    skel.Initialize(true);
	    skel.AnimationState.ClearTracks();
	    var name = string.Empty;
	    // Keeps only the last name, so the skeleton's final animation is the one played. With no
	    // animations it returns before hooking Complete, and the reward part is never shown.
	    foreach (var item in skel.SkeletonData.Animations)
	    {
		    name = item.Name;
	    }

	    if (string.IsNullOrEmpty(name))
	    {
		    return;
	    }
	    // Plays once on track 0; the entry's Complete event hands control to Complete.
	    skel.AnimationState.SetAnimation(0, name, false).Complete += Complete;
    }
    public void OpenBox(SkeletonDataAsset skellAsset)
    {
	    skel.skeletonDataAsset = skellAsset;
	    skel.Initialize(true);
	    skel.AnimationState.ClearTracks();
	    var name = string.Empty;
	    foreach (var item in skel.SkeletonData.Animations)
	    {
		    name = item.Name;
	    }

	    if (string.IsNullOrEmpty(name))
	    {
		    return;
	    }
	    skel.AnimationState.SetAnimation(0, name, false).Complete += Complete;
    }

    private async void Complete(Spine.TrackEntry trackEntry)
    {
	    partBox.SetActive(false);
	    partReward.SetActive(true);
	    skel.AnimationState.ClearTrack(0);
	    // The title starts flattened, so scaling it to 1 grows it with an OutBack overshoot.
	    title.localScale = new Vector3(1, 0, 0);
	    title.gameObject.SetActive(true);
	    title.DOScale(1, 0.3f).SetEase(Ease.OutBack);
	    await UniTask.Delay(400);
	    // Cells may still be loading after the 400 ms delay; revealing before SetScroll finishes
	    // would skip late cells.
	    await UniTask.WaitUntil(() => !loadingRewards);
	    int id = 0;
	    // Integer division happens before the float conversion. For example, count 7 with 3
	    // columns gives 2, not 2.33.
	    float maxColumn = count / gridLayout.constraintCount;
	    scrollRect.verticalNormalizedPosition = 1;
	    foreach (var reward in rewards)
	    {
		    var cell = reward as Component;
		    var row = id / gridLayout.constraintCount;
		    // Maps the row to a scroll position, from 1 at the top downward. With maxColumn 2: row
		    // 0 gives 1, row 1 matches maxColumn - 1 and becomes 0, and row 2 gives 0.
		    float value = maxColumn > 0 ? 1 - ((float)row / maxColumn) : 1;
		    if (row == maxColumn - 1)
		    {
			    value = 0;
		    }
		    
		    // Tweens from the current position over 0.1 s, so consecutive rows scroll smoothly.
		    DOVirtual.Float(scrollRect.verticalNormalizedPosition, value, .1f, v =>
		    {
			    scrollRect.verticalNormalizedPosition = v;
		    }).SetEase(Ease.Linear);
		    cell.transform.DOScale(1, 0.1f).SetEase(Ease.OutBack);
		    // The 150 ms gap staggers the pop-ins, one cell at a time.
		    await UniTask.Delay(150);
		    id++;
	    }
	    canClose = true;
	    tapToClose.gameObject.SetActive(true);
    }

    private async void SetScroll()
    {
	    title.gameObject.SetActive(false);
	    tapToClose.gameObject.SetActive(false);
	    canClose = false;
	    loadingRewards = true;
	    foreach (var item in rewards)
	    {
		    Destroy(item.gameObject);
	    }
	    
	    rewards.Clear();
	    var items = Properties.items;
	    var equips = Properties.equipments;
	    var heros = Properties.heroes;
	    count = 0;
	    count += items != null ? items.Count() : 0;
	    count += equips != null ? equips.Count() : 0;
	    count += heros != null ? heros.Count() : 0;
	    // When there are fewer rewards than one full row, they are centred; otherwise rows fill
	    // from the left.
	    if (count < gridLayout.constraintCount)
	    {
		    gridLayout.childAlignment = TextAnchor.MiddleCenter;
	    }
	    else
	    {
		    gridLayout.childAlignment = TextAnchor.MiddleLeft;
	    }
	    
	    if (items != null)
	    {
		    foreach (var item in items)
		    {
			    var cell = Instantiate(rewardItemPrefab, container);
			    // Cells stay invisible at zero scale until Complete scales them up.
			    cell.transform.localScale = new Vector3(0, 0, 0);
			    // Each awaits in turn, so the list order is items, then equipment, then heroes,
			    // which is the order Complete reveals them in.
			    await cell.InitGameItem(item.Key, item.Value);
			    rewards.Add(cell);
		    }
	    }

	    if (equips != null)
	    {
		    // Equipment is ordered ascending by the pair's Value before display.
		    var sortedEquip = equips.OrderBy(x => x.Value);
		    foreach (var item in sortedEquip)
		    {
			    var cell = Instantiate(rewardItemPrefab, container);
			    cell.transform.localScale = new Vector3(0, 0, 0);
			    await cell.InitEquip(item.Key, item.Value);
			    rewards.Add(cell);
		    }
	    }
	    
	    if (heros != null)
	    {
		    foreach (var item in heros)
		    {
			    var cell = Instantiate(rewardItemPrefab, container);
			    cell.transform.localScale = new Vector3(0, 0, 0);
			    await cell.InitHero(item);
			    rewards.Add(cell);
		    }
	    }
	    loadingRewards = false;
    }
}
