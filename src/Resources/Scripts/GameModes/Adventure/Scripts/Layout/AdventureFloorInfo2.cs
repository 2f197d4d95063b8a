/*
 * Shows one adventure challenge: its title, a list of join conditions, debuffs and win conditions,
 * its rewards, the play cost and a countdown. The detail layout calls InitConfig whenever the
 * selected floor changes; that refreshes every part and records whether the player has enough of
 * the cost item and meets every join condition. The challenge button checks those two flags before
 * raising OnPlay. The leaderboard button fetches the ranking for the current challenge and raises
 * onLeaderboardClick. The time listener's end callback raises OnTimeEnd.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LevelEditor.Core;
using UniRx;
using LevelEditor.Content.Scriptable;

public class AdventureFloorInfo2: MonoBehaviour
{
    [SerializeField] private TMP_Text txtTitle;
    [SerializeField] private ConditionScroller scrollerCondition;
    [SerializeField] private RewardScroller scrollerReward;
    [SerializeField] private Button btnChallenge;
    [SerializeField] private Button btnLeaderboard;
    [SerializeField] private TMP_Text txtTime;

    [SerializeField] private TMP_Text txtCost;

    [SerializeField] private GameObject content;

    /// <summary>
    /// Handlers set by the detail layout; each is invoked with a null check, so an unset handler is
    /// skipped.
    /// </summary>
    public System.Action OnTimeEnd;
    public System.Action<IChallengeAdventureConfig> OnPlay;
    public System.Action<AdventureV2LeaderboardModel> onLeaderboardClick;
    public IChallengeAdventureConfig config;
    /// <summary>
    /// Set by SetCost and InitCondition for the current config and read when the challenge button
    /// is pressed.
    /// </summary>
    bool IsEnoughCost;
    bool IsMatchCondition;

    NormalTimeListener timeListener = new NormalTimeListener(); 
    /// <summary>
    /// Ensures the countdown is started only on the first valid Init; later configs keep the first
    /// reset time.
    /// </summary>
    bool isSetTime = false;

    /// <summary>
    /// Last duration shown; it starts at -1, so the first SetTime always writes the text.
    /// </summary>
    long timeDuration = -1;
    
    ScriptableUserInventory userInventory => UserInventoryManager.Instance.UserInventory;

    private void Awake()
    {
        isSetTime = false;
        timeListener = new NormalTimeListener();
        btnChallenge.onClick.AddListener(OnChallengeClick);
        btnLeaderboard.onClick.AddListener(OnLeaderboardClick);
    }

    private void OnDestroy()
    {
        timeListener.UnSub();
        btnChallenge.onClick.RemoveAllListeners();
        btnLeaderboard.onClick.RemoveAllListeners();
    }

    void OnChallengeClick()
    {
        // The checks run in this order: with no config nothing happens, and the energy message
        // takes precedence over the conditions message.
        if (!ValidateData())
        {
            return;
        }

        if (!IsEnoughCost)
        {
            ToastNew.Show("Not enough energy.");
            return;
        }

        if (!IsMatchCondition)
        {
            ToastNew.Show("You must meet all conditions to participate in this challenge.");
            return;
        }

        OnPlay?.Invoke(config);
    }

    async void OnLeaderboardClick()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this, true,"");
            // Uses the challenge id of whichever config was last passed to InitConfig.
            var leaderboardModel = await APIManager.Data.GameViewModel.GetAdventureV2RankByChallengeID(config.challenge_id);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            onLeaderboardClick?.Invoke(leaderboardModel);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    public void InitConfig(IChallengeAdventureConfig config, long nextReset, bool isClaim)
    {
        this.config = config;
        Init(nextReset, isClaim);
    }
    
    void Init(long nextReset, bool isClaim)
    {
        // When no config is set, the content is hidden and nothing else is refreshed.
        content.SetActive(ValidateData());
        if (!ValidateData())
        {
            return;
        }
        
        txtTitle.text = config.name;
        
        InitCondition();
        InitReward(isClaim);
        SetCost();

        // StartSub runs with the reset time only once; its end and progress callbacks forward to
        // OnTimeEnd and SetTime.
        if (!isSetTime)
        {
            timeListener.StartSub(nextReset);
            timeListener.EndListener = () =>
            {
                OnTimeEnd?.Invoke();
            };
            timeListener.UpdateProgressListener = (progress, timeLeft) =>
            {
                SetTime(timeLeft);
            };

            // Shows a first value right away rather than waiting for the listener's first progress
            // update.
            SetTime(nextReset - 1);
            isSetTime = true;
        }
    }

    void InitCondition()
    {
        var debuffs = config.Challenge_debuff;
        var joinConditions = config.Challenge_join_conditions;
        var winConditions = config.Challenge_win_conditions;
        
        // If any of the three lists is null, the method returns before touching IsMatchCondition
        // or the condition scroller, so both keep what the previous config set.
        if (joinConditions == null || debuffs == null || winConditions == null)
        {
            return;
        }

        // Starts true and turns false if any join condition reports Item1 false; debuffs and win
        // conditions never change it.
        IsMatchCondition = true;
        
        List<ConditionItemData> conditions = new List<ConditionItemData>();
        
        //join
        foreach (var condition in joinConditions)
        {
            foreach (var item in condition.GetConditions())
            {
                conditions.Add(new ConditionItemData()
                {
                    data = item
                });

                if (!item.Item1)
                {
                    IsMatchCondition = false;
                }
            }
        }
        
        //buff
        foreach (var debuff in debuffs)
        {
            foreach (string buff in debuff.GetBuffs())
            {
                // Debuffs are always added as met, so ConditionItem draws them with the active
                // color.
                var item = (true, buff);
                conditions.Add(new ConditionItemData()
                {
                    data = item
                });
            }
        }
        
        //win
        foreach (var condition in winConditions)
        {
            // Win conditions are shown with whatever met flag GetWinCondition returns.
            conditions.Add(new ConditionItemData()
            {
                data = condition.GetWinCondition()
            });
        }
        
        scrollerCondition.UpdateData(conditions);
    }
    
    void InitReward(bool isClaim)
    {
        var reward = config.Challenge_reward;
        if (reward == null)
        {
            return;
        }
        var equipRewards = reward.GetEquips();
        var itemRewards = reward.GetItems();

        List<RewardAdventureItemData> datas = new List<RewardAdventureItemData>();

        foreach (var equip in equipRewards)
        {
            // The unused half of each entry is (-1, 0); RewardAdventureV2Item skips any half whose
            // first value is -1.
            datas.Add(new RewardAdventureItemData()
            {
                equips = equip,
                items = new ValueTuple<int, int>(-1, 0),
                isClaim = isClaim
            });
        }

        foreach (var item in itemRewards)
        {
            datas.Add(new RewardAdventureItemData()
            {
                equips = new ValueTuple<int, int>(-1, 0),
                items = item,
                isClaim = isClaim
            });
        }

        scrollerReward.UpdateItem(datas);
    }

    void SetCost()
    {
        var dungeonConfig = APIManager.Data.GameViewModel.GetDungeonConfigById(config.dungeon_id);
        if (dungeonConfig == null)
        {
            Debug.LogError($"Dungeon {config.dungeon_id} config finds not found.");
            return;
        }

        // Reset to false before the lookup, so a missing cost item counts as not enough; when the
        // dungeon config is missing, the earlier return leaves the previous value in place.
        IsEnoughCost = false;
        if (userInventory.TryGetItem(dungeonConfig.PlayCostItem, out var item))
        {
            IsEnoughCost = item.count >= dungeonConfig.PlayCostItemAmount;
        }

        string color = string.Empty;
        if (!IsEnoughCost)
        {
            // The rich-text tag colors the amount red only when the player cannot pay.
            color = "<color=red>";
        }

        txtCost.text = $"{color}{dungeonConfig.PlayCostItemAmount}";
    }

    void SetTime(long duration)
    {
        // The text is rebuilt only when the duration differs from the last one shown.
        if (timeDuration != duration)
        {
            var time = duration.ToDateTime();
            var timeReset = time.TimeOfDay;
            DateTime endDate = time;
            // Whole hours come from the day of year of the converted time plus its hour of day.
            // Example: day 3 at 05:07:09 gives 2 * 24 + 5 = 53 hours, which is over 24, so 53 / 24
            // = 2 plus 1 for the remainder shows "3 day lefts"; day 1 at 05:07:09 shows
            // "05:07:09".
            var hourLeftInDay = (endDate.DayOfYear - 1) * 24;
            var timeLeftInHour = timeReset.Hours + Mathf.Max(0, hourLeftInDay);

            if (timeLeftInHour > 24)
            {
                var day = timeLeftInHour / 24;
                if (timeLeftInHour % 24 > 0)
                {
                    day++;
                }

                txtTime.text = $"{day} day lefts";
            }
            else
            {
           
                txtTime.text = $"{timeLeftInHour:00}:{timeReset.Minutes:00}:{timeReset.Seconds:00}";
            }
        }
        
        timeDuration = duration;
    }

    private bool ValidateData()
    {
        if (config == null)
        {
            return false;
        }

        return true;
    }
}
