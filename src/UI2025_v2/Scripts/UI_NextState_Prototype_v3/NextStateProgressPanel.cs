/*
 * Lays out a row of numbered stage markers around the current stage and animates a one-step
 * advance. ShowState picks one of three layouts from how many stages remain after the current one:
 * normal, special end case when exactly minimumEndItemCount remain, or normal end case when fewer
 * remain. The choice is stored in two flags that OnFadeInFinished reads once the screen's
 * in-transition ends. It then marks the previous stage passed, slides a holder left and moves the
 * ring onto the current stage. After appearDuration it posts a HidePanel event for the stage
 * progress bar panel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class NextStateProgressPanelProperties : PanelProperties
{
    public int lastStage;
    public int currentStage;
    public int totalStages;

    public NextStateProgressPanelProperties(int lastStage, int currentStage, int totalStages)
    {
        this.lastStage = lastStage;
        this.currentStage = currentStage;
        this.totalStages = totalStages;
    }
}

public class NextStateProgressPanel : APanelController<NextStateProgressPanelProperties>
{
    [SerializeField] private StateProgressItem[] passItems;
    [SerializeField] private StateProgressItem currentItem;
    [SerializeField] private StateProgressItem[] nextItems;
    [SerializeField] private StateProgressItem lastItem1;
    [SerializeField] private StateProgressItem lastItem2;
    [SerializeField] private RectTransform progressDynamicItemsHolder;
    [SerializeField] private RectTransform progressItemsHolder;
    [SerializeField] private RectTransform currentStateBubble;
    [SerializeField] private RectTransform currentStateRing;
    [SerializeField] private GameObject dotSpaceObject1;
    [SerializeField] private GameObject dotSpaceObject2;
    [SerializeField] private RectTransform finishStageFlag;
    [SerializeField] private Vector2 originLastItem1AnchoredPosition;
    [SerializeField] private Vector2 originLastItem2AnchoredPosition;

    [SerializeField] private float appearDuration = 1.5f;
    
    [SerializeField] private int minimumStartItemCount = 3;
    [SerializeField] private int minimumEndItemCount = 4;
    
    //Normal logic, 4 item in back, 4 item forward -> no shift
    private bool isShowNormalLogic = true;
    /// <summary>
    /// Only consulted when isShowNormalLogic is false; set by ShowEndLogic to choose between the
    /// special and normal end animations.
    /// </summary>
    private bool isShowSpecialEndCase = false;

    /// <summary>
    /// Used as an absolute x target for the holder tweens; ResetAnimation puts the holders at x 0
    /// first, so the net slide is 108 units left.
    /// </summary>
    private const float SLIDE_BACK_DISTANCE = -108f;
    /// <summary>
    /// Added to the origin x of the last two markers in both end layouts, pulling them closer while
    /// the dot spacers are hidden.
    /// </summary>
    private const float SLIDE_BACK_LAST_2_ITEM = -32f;
    
    protected override void Awake()
    {
        base.Awake();

        // The advance animation starts only when the in-transition completes; OnDestroy removes
        // the same handler.
        InTransitionFinished += OnFadeInFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        InTransitionFinished -= OnFadeInFinished;
    }

    protected override void OnPropertiesSet()
    {
        // Both holders return to x 0 before layout, so a panel shown again starts unslid instead
        // of at -108.
        ResetAnimation();
        base.OnPropertiesSet();
        
        ShowState(Properties.lastStage, Properties.currentStage, Properties.totalStages);
    }

    private void ResetAnimation()
    {
        progressDynamicItemsHolder.anchoredPosition = new Vector2(0f, progressDynamicItemsHolder.anchoredPosition.y);
        progressItemsHolder.anchoredPosition = new Vector2(0f, progressItemsHolder.anchoredPosition.y);
    }

    public void ShowState(int lastStage, int currentStage, int totalStages)
    {
        // Example: totalStages 20 and currentStage 10 leave 10, more than 4, so the normal layout
        // runs; 14 leaves exactly 4, the special end case; 12 leaves 2, the normal end case.
        if (totalStages - currentStage > minimumEndItemCount)
        {
            ShowNormalLogic(lastStage, currentStage, totalStages);

            // OnFadeInFinished reads these flags, so ShowState has to run before the in-transition
            // completes for the matching animation to play.
            isShowNormalLogic = true;
            return;
        }

        ShowEndLogic(lastStage, currentStage, totalStages);
        isShowNormalLogic = false;

    }

    private void ShowNormalLogic(int lastStage, int currentStage, int totalStages)
    {
        for (int i = 0; i < passItems.Length; i++)
        {
            // passItems count back from the stage before current: index i shows currentStage - (i
            // + 1) and is hidden once that would fall below 1. With currentStage 3, index 0 shows
            // 2, index 1 shows 1, and index 2 onward are hidden.
            if (i + 1 > currentStage - 1)
            {
                passItems[i].Hide();

                continue;
            }

            passItems[i].Show();
            passItems[i].SetTextItem((currentStage - (i + 1)).ToString());
            passItems[i].SetStatus(StateProgressItem.Status.passed);
        }

        // The stage just before current is drawn as current and the ring sits on it; the fade-in
        // animation then advances both to currentItem.
        passItems[0].SetStatus(StateProgressItem.Status.current);

        currentItem.SetTextItem(currentStage.ToString());
        // currentItem starts locked and becomes current only during the animation.
        currentItem.SetStatus(StateProgressItem.Status.locked);

        for (int i = 0; i < nextItems.Length; i++)
        {
            nextItems[i].Show();
            // Labels continue from currentStage + 1, so currentStage 10 gives 11, 12 and so on.
            nextItems[i].SetTextItem((currentStage + i + 1).ToString());
            nextItems[i].SetStatus(StateProgressItem.Status.locked);
        }

        // Below, the last two markers get their origin positions back, undoing any x shift an end
        // layout applied on an earlier showing.
        lastItem1.Show();
        lastItem1.SetTextItem("");
        lastItem1.SetStatus(StateProgressItem.Status.locked);

        lastItem2.Show();
        lastItem2.SetTextItem(totalStages.ToString());
        lastItem2.SetStatus(StateProgressItem.Status.locked);

        (lastItem1.transform as RectTransform).anchoredPosition = originLastItem1AnchoredPosition;
        
        (lastItem2.transform as RectTransform).anchoredPosition = originLastItem2AnchoredPosition;
        
        // In this layout the finish flag sits on lastItem2, which carries totalStages.
        SetFlagTarget(lastItem2);
        SetCurrentSelectRing(passItems[0]);

        currentStateBubble.gameObject.SetActive(true);
        dotSpaceObject1.SetActive(true);
        dotSpaceObject2.SetActive(true);
    }

    private void SetCurrentSelectRing(StateProgressItem item)
    {
        // The ring takes the item's anchored position but, unlike the flag, is not reparented.
        currentStateRing.gameObject.SetActive(true);
        
        RectTransform target = item.transform as RectTransform;

        currentStateRing.anchoredPosition = target.anchoredPosition;
    }

    private void SetFlagTarget(StateProgressItem item)
    {
        finishStageFlag.gameObject.SetActive(true);
        
        RectTransform target = item.transform as RectTransform;

        // The flag becomes a child of the target and is centred horizontally on it, keeping its
        // own y.
        finishStageFlag.SetParent(target);
        finishStageFlag.anchoredPosition = new Vector2(0f, finishStageFlag.anchoredPosition.y);
    }


    private void ShowEndLogic(int lastStage, int currentStage, int totalStages)
    {
        if (totalStages - currentStage == minimumEndItemCount)
        {
            ShowSpecialEndCase(lastStage, currentStage, totalStages);

            isShowSpecialEndCase = true;
            
            return;
        }
        
        ShowNormalEndCase(lastStage, currentStage, totalStages);
        isShowSpecialEndCase = false;
    }

    private void ShowNormalEndCase(int lastStage, int currentStage, int totalStages)
    {
        for (int i = 0; i < passItems.Length; i++)
        {
            if (i + 1 > currentStage - 1)
            {
                passItems[i].Hide();

                continue;
            }

            passItems[i].Show();
            passItems[i].SetTextItem((currentStage - (i + 1)).ToString());
            passItems[i].SetStatus(StateProgressItem.Status.passed);
        }

        passItems[0].SetStatus(StateProgressItem.Status.current);

        currentItem.SetTextItem(currentStage.ToString());
        currentItem.SetStatus(StateProgressItem.Status.locked);

        List<StateProgressItem> endItems = new List<StateProgressItem>();
        
        // nextItems[0] is dropped; the remaining stages fill nextItems[1], lastItem1 and lastItem2
        // in that order.
        nextItems[0].Hide();
        
        endItems.Add(nextItems[1]);
        endItems.Add(lastItem1);
        endItems.Add(lastItem2);
        
        int lastIndex = -1;
        
        for (int i = 0; i < endItems.Count; i++)
        {
            int limitEndIndex = i + 1;

            // Item i shows only if at least i + 1 stages remain. With currentStage 10 and
            // totalStages 12: nextItems[1] shows 11, lastItem1 shows 12, lastItem2 hides,
            // lastIndex ends at 1 and the flag goes on lastItem1.
            if (limitEndIndex > totalStages - currentStage)
            {
                endItems[i].Hide();
            }
            else
            {
                endItems[i].Show();
                endItems[i].SetTextItem((currentStage + i + 1).ToString());
                endItems[i].SetStatus(StateProgressItem.Status.locked);
                lastIndex = i;
            }
        }
        
        //If last stage
        if (currentStage == totalStages)
        {
            // Here no end item is shown and lastIndex stays -1, so the flag stays on currentItem.
            currentStateBubble.gameObject.SetActive(false);
            SetFlagTarget(currentItem);
        }

        if (lastIndex != -1)
        {
            SetFlagTarget(endItems[lastIndex]);
        }
        
        SetCurrentSelectRing(passItems[0]);
        
        dotSpaceObject1.SetActive(false);
        dotSpaceObject2.SetActive(false);
        
        RectTransform item1 = lastItem1.transform as RectTransform;
        // lastItem1 moves left 32 from its origin and lastItem2 moves 64 (two steps); both keep
        // their current y.
        item1.anchoredPosition = new Vector2(originLastItem1AnchoredPosition.x + SLIDE_BACK_LAST_2_ITEM, item1.anchoredPosition.y);
        
        RectTransform item2 = lastItem2.transform as RectTransform;
        
        item2.anchoredPosition = new Vector2(originLastItem2AnchoredPosition.x + SLIDE_BACK_LAST_2_ITEM * 2, item2.anchoredPosition.y);
        
    }
    
    private void ShowSpecialEndCase(int lastStage, int currentStage, int totalStages)
    {
        for (int i = 0; i < passItems.Length; i++)
        {
            if (i + 1 > currentStage - 1)
            {
                passItems[i].Hide();

                continue;
            }

            passItems[i].Show();
            passItems[i].SetTextItem((currentStage - (i + 1)).ToString());
            passItems[i].SetStatus(StateProgressItem.Status.passed);
        }

        passItems[0].SetStatus(StateProgressItem.Status.current);

        currentItem.SetTextItem(currentStage.ToString());
        currentItem.SetStatus(StateProgressItem.Status.locked);

        // Every nextItems entry plus the last two markers is shown and numbered consecutively from
        // currentStage + 1, with no hidden slots.
        List<StateProgressItem> endItems = new List<StateProgressItem>(nextItems);
        
        endItems.Add(lastItem1);
        endItems.Add(lastItem2);
        
        RectTransform item1 = lastItem1.transform as RectTransform;
        
        item1.anchoredPosition = new Vector2(originLastItem1AnchoredPosition.x + SLIDE_BACK_LAST_2_ITEM, item1.anchoredPosition.y);
        
        RectTransform item2 = lastItem2.transform as RectTransform;
        
        // Both last markers shift by the same 32 here, unlike the 32 and 64 in ShowNormalEndCase.
        item2.anchoredPosition = new Vector2(originLastItem2AnchoredPosition.x + SLIDE_BACK_LAST_2_ITEM, item2.anchoredPosition.y);
        
        for (int i = 0; i < endItems.Count; i++)
        {
            endItems[i].Show();
            endItems[i].SetTextItem((currentStage + i + 1).ToString());
            endItems[i].SetStatus(StateProgressItem.Status.locked);
        }
        
        dotSpaceObject1.SetActive(false);
        dotSpaceObject2.SetActive(false);
        
        SetFlagTarget(lastItem2);
        SetCurrentSelectRing(passItems[0]);
    }

    /// <summary>
    /// After the layout's animation this waits appearDuration seconds (the 1.5 default gives 1500
    /// ms), then posts the HidePanel event.
    /// </summary>
    private async void OnFadeInFinished(IUIScreenController obj)
    {
        if (isShowNormalLogic)
        {
            await AnimateShowNormal();
        }
        else if (isShowSpecialEndCase)
        {
            await AnimateShowSpecialCase();
        }
        else
        {
            AnimateShowEndCase();
        }
        
        await UniTask.Delay((int)(appearDuration * 1000));
        
        APIEventManager.Dispatcher.PostEvent(EventID.HidePanel, new HidePanelEventData(UINameType.StageProgressBarPanel));
    }

    private async Task AnimateShowEndCase()
    {
        passItems[0].SetStatus(StateProgressItem.Status.passed);
        
        await progressItemsHolder.DOAnchorPosX(SLIDE_BACK_DISTANCE, 0.35f);
        
        currentItem.SetStatus(StateProgressItem.Status.current);
        
        Vector2 bubblePosition = (currentItem.transform as RectTransform).anchoredPosition;

        await currentStateRing.DOAnchorPos(bubblePosition, 0.5f);
    }

    private async Task AnimateShowNormal()
    {
        passItems[0].SetStatus(StateProgressItem.Status.passed);
        
        // The normal layout slides progressDynamicItemsHolder; the end layouts slide
        // progressItemsHolder instead.
        await progressDynamicItemsHolder.DOAnchorPosX( SLIDE_BACK_DISTANCE, 0.35f);
        
        Vector2 bubblePosition = (currentItem.transform as RectTransform).anchoredPosition;

        await currentStateRing.DOAnchorPos(bubblePosition, 0.5f);
        
        // The current status is applied after the ring arrives; the end-case animations apply it
        // before the ring moves.
        currentItem.SetStatus(StateProgressItem.Status.current);
    }

    private async Task AnimateShowSpecialCase()
    {
        passItems[0].SetStatus(StateProgressItem.Status.passed);
        
        
        await progressItemsHolder.DOAnchorPosX( SLIDE_BACK_DISTANCE, 0.35f);
        
        currentItem.SetStatus(StateProgressItem.Status.current);

        Vector2 bubblePosition = (currentItem.transform as RectTransform).anchoredPosition;

        await currentStateRing.DOAnchorPos(bubblePosition, 0.5f);
    }
}
