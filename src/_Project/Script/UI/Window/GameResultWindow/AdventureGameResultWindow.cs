/*
 * Drives the adventure mode's result window. A properties object carries the flags and callbacks
 * the window reads when its properties are set. Those flags decide whether the Next and Retry
 * buttons show and which label the Retry button gets, and the base window then does its own setup.
 * Next closes the window and then runs the supplied callback.
 */
using System;
using CombatSystem.Content;
using DarkTonic.MasterAudio;
using deVoid.UIFramework;
using Doozy.Runtime.UIManager.Containers;
using EnhancedUI.EnhancedScroller;
using Helper.Singleton;
using LevelEditor.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CombatSystem.Databases.MusicDatabase;
using static CombatSystem.Databases.SceneManagerDatabase;
using static CombatSystem.Databases.SoundDatabase;

[Serializable]
public class AdventureGameResultWindowProperties : GameResultWindowProperties
{
    public bool showNextButton;
    public bool retryIsPlayAgain;
    public Action nextCallback;
    public string retryButtonText;
    public bool isShowRetryButton;

    /// <summary>
    /// The Next and Retry flags and the next callback are stored here; the rest is passed to the
    /// base properties.
    /// </summary>
    public AdventureGameResultWindowProperties(
        int playedCharacterId,
        bool isGameWon,
        int floorPassed,
        float damageGain,
        float time,
        bool showNextButton,
        bool showRetryButton,
        bool retryIsPlayAgain,
        RewardGameItemData[] rewardItems,
        RewardEquipmentData[] rewardEquipment,
        Action goToHomeCallback = null,
        Action retryCallback = null,
        Action nextCallback = null) : base(playedCharacterId, isGameWon, floorPassed,
        damageGain, time, rewardItems, rewardEquipment, goToHomeCallback, retryCallback)
    {
        this.showNextButton = showNextButton;
        this.nextCallback = nextCallback;
        this.retryIsPlayAgain = retryIsPlayAgain;
        this.isShowRetryButton = showRetryButton;
    }
}

public class AdventureGameResultWindow : GameResultWindow
{
    [SerializeField]
    private Button buttonNext;
    [SerializeField]
    private string playAgainText;
    [SerializeField]
    private string retryText;
    [SerializeField]
    private TMP_Text textRetryButton;

    private AdventureGameResultWindowProperties windowProperties;

    /// <summary>
    /// Button state and label are set before calling the base, so the base setup runs after the
    /// adventure-specific choices. retryIsPlayAgain picks between the two serialized label strings.
    /// </summary>
    protected override void OnPropertiesSet()
    {
        this.windowProperties = (AdventureGameResultWindowProperties)this.Properties;
        this.buttonNext.gameObject.SetActive(this.windowProperties.showNextButton);
        this.buttonRetry.gameObject.SetActive(this.windowProperties.isShowRetryButton);
        if (windowProperties.retryIsPlayAgain)
        {
            this.textRetryButton.text = this.playAgainText;
        }
        else
        {
            this.textRetryButton.text = this.retryText;
        }
        base.OnPropertiesSet();
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        this.buttonNext.onClick.AddListener(this.OnNextClicked);
    }

    /// <summary>
    /// Removes exactly the handler added in AddListeners, so the Next button does not keep a stale
    /// handler.
    /// </summary>
    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        this.buttonNext.onClick.RemoveListener(this.OnNextClicked);
    }

    /// <summary>
    /// The window closes before the callback runs, so any window the callback opens comes after
    /// this one has closed.
    /// </summary>
    private void OnNextClicked()
    {
        this.UI_Close();
        this.windowProperties.nextCallback?.Invoke();
    }
}
