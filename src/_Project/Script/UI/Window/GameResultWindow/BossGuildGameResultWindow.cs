/*
 * Shows a guild boss fight result: the played character's name, avatar and damage dealt, with one
 * Ok button that returns to the main menu. The base result window still fills the shared fields.
 * Afterwards its home, retry and upgrade buttons are hidden in favour of Ok.
 */
using System;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using DarkTonic.MasterAudio;
using deVoid.UIFramework;
using Doozy.Runtime.UIManager.Containers;
using EnhancedUI.EnhancedScroller;
using Gameplay.V2_Adventure;
using Helper.Singleton;
using LevelEditor.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CombatSystem.Databases.MusicDatabase;
using static CombatSystem.Databases.SceneManagerDatabase;
using static CombatSystem.Databases.SoundDatabase;


[Serializable]
public class BossGuildGameResultWindowProperties : GameResultWindowProperties
{

    public BossGuildGameResultWindowProperties(
        int playedCharacterId,
        bool isGameWon,
        int floorPassed,
        float damageGain,
        float time,
        RewardGameItemData[] rewardItems,
        RewardEquipmentData[] rewardEquipments,
        Action goToHomeCallback = null,
        Action retryCallback = null,
        Action goToUpgradeHero = null) : base(playedCharacterId, isGameWon, floorPassed,
        damageGain, time, rewardItems, rewardEquipments, goToHomeCallback, retryCallback, goToUpgradeHero)
    {
    }
}

public class BossGuildGameResultWindow : GameResultWindow
{

    private BossGuildGameResultWindowProperties windowProperties;
    private ContentManager content => ContentManager.Instance;

    [SerializeField]
    private TMP_Text txtDamageDealt;

    [SerializeField]
    private Button btnOk;

    [SerializeField]
    private Image icnAvatar;

    [SerializeField]
    private TMP_Text txtCharname;


    /// <summary>
    /// Character info is filled before base.OnPropertiesSet and the buttons are toggled after it.
    /// The base call shows the upgrade button after a loss, so hiding it afterwards keeps it
    /// hidden.
    /// </summary>
    protected override void OnPropertiesSet()
    {

        windowProperties = (BossGuildGameResultWindowProperties)Properties;
        var ownedChar = content.GetCharacterData(windowProperties.playedCharacterId);
        this.txtCharname.text = ownedChar.CharacterName;

        // The damage float is truncated toward zero, so 1523.8 shows as 1523.
        this.txtDamageDealt.text = ((int)windowProperties.damageGain).ToString();
        // Not awaited; the avatar changes when the sprite loads and keeps its current sprite if
        // the loader returns null.
        SetAvatarAsync(ownedChar.IconPath);

        base.OnPropertiesSet();
        this.buttonUpgradeHero.gameObject.SetActive(false);
        this.buttonHome.gameObject.SetActive(false);
        this.buttonRetry.gameObject.SetActive(false);
        this.btnOk.gameObject.SetActive(true);
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        this.btnOk.onClick.AddListener(OkClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        // Clears every listener on btnOk, not just OkClicked.
        this.btnOk.onClick.RemoveAllListeners();
    }

    private void OkClicked()
    {
        // Ok goes to the main menu directly, without calling goToHomeCallback.
        Singleton<GameSceneManager>.Instance.LoadScene(new SceneLoadParameters()
        {
            SceneType = SceneNameType.MainMenu,
            ShowLoadingScreen = true,
            AutoHideLoadingScreen = true
        });
    }

    private async void SetAvatarAsync(string iconPath)
    {
        var sp = await GraphicLoader.Instance.LoadSpriteAsync(iconPath);
        if (sp != null) this.icnAvatar.sprite = sp;
    }
}
