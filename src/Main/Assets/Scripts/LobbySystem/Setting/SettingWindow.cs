/*
 * Drives the settings window. When properties are set, it copies the stored volumes and language
 * into the controls without firing their handlers. After that, each slider change writes its value
 * back to gameSettings, updates its icon and saves. Language choice goes through languagePart:
 * OnClickLanguage fills and shows it, clicks on other cells move its selection, and confirm hides
 * it, stores the index and saves. AddListeners and RemoveListeners must stay in step, so each
 * handler that is added is also removed.
 */
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SettingWindowProperties : WindowProperties
{
	
}

public class SettingWindow : AWindowController<SettingWindowProperties>
{
    [Header("BGM")]
    [SerializeField]
    private Slider sliderBgm;

    [SerializeField]
    private SettingIconStateHandle bgmIcon;

    [Header("SFX")]
    [SerializeField]
    private Slider sliderSfx;
    
    [SerializeField]
    private SettingIconStateHandle sfxIcon;

    [SerializeField]
    private TMP_Text textLanguage;

    [Header("Version")]
    [SerializeField]
    private TMP_Text textVersion;

    [SerializeField]
    private string textVersionFormat = "Version: {0}";

    [SerializeField]
    private ScriptableGameSettings gameSettings;
    
    [SerializeField]
    private ScriptableSettingUIData settingUIData;

    [SerializeField]
    private LanguageSelectionPart languagePart;

    /// <summary>
    /// Index into settingUIData.supportLanguages of the applied language; clicking a cell does not
    /// change it, only confirming does.
    /// </summary>
    [SerializeField]
    private int selectedLanguageIndex = -1;
    
    
    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // SetValueWithoutNotify keeps OnBgmValueChanged and OnSfxValueChanged from running, so
        // opening the window does not save the same values back.
        sliderBgm.SetValueWithoutNotify(gameSettings.MusicVolume);
        sliderSfx.SetValueWithoutNotify(gameSettings.SfxVolume);
        // A volume of exactly 0 shows the off icon; any value above 0, e.g. 0.01, shows on.
        sfxIcon.SetState(gameSettings.SfxVolume > 0 ? SettingIconStateHandle.State.On : SettingIconStateHandle.State.Off);
        bgmIcon.SetState(gameSettings.MusicVolume > 0 ? SettingIconStateHandle.State.On : SettingIconStateHandle.State.Off);
        textVersion.text = string.Format(textVersionFormat, Application.version);
        selectedLanguageIndex = gameSettings.SelectedLanguage;
        textLanguage.text = settingUIData.supportLanguages[selectedLanguageIndex];
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        sliderBgm.onValueChanged.AddListener(OnBgmValueChanged);
        sliderSfx.onValueChanged.AddListener(OnSfxValueChanged);
        
        languagePart.onCellClicked.AddListener(OnLanguageCellClicked);
        languagePart.onConfirm.AddListener(OnConfirmLanguageClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        sliderBgm.onValueChanged.RemoveListener(OnBgmValueChanged);
        sliderSfx.onValueChanged.RemoveListener(OnSfxValueChanged);
        
        languagePart.onCellClicked.RemoveListener(OnLanguageCellClicked);
        languagePart.onConfirm.RemoveListener(OnConfirmLanguageClicked);
    }

    private void OnLanguageCellClicked(int index)
    {
        // A click on the already applied language is ignored; the part's selection only moves for
        // other indices.
        if (index == selectedLanguageIndex)
        {
            return;
        }
        
        languagePart.SelectCell(index);
    }

    private void OnConfirmLanguageClicked(int index)
    {
        languagePart.Hide();
        // Only confirming commits the choice: the field, the label and the stored setting all take
        // the confirmed index before SaveData persists it.
        selectedLanguageIndex = index;
        textLanguage.text = settingUIData.supportLanguages[index];
        gameSettings.SelectedLanguage = index;
        gameSettings.SaveData();
    }

    public void OnClickLanguage()
    {
        languagePart.SetData(settingUIData.supportLanguages, selectedLanguageIndex);
        languagePart.Show();
    }

    public void OnClickSupport()
    {
        
    }

    public void OnClickTermOfService()
    {
        SdkGuildHelper.OpenUrl(settingUIData.termOfServiceUrl);
    }

    public void OnClickPrivacyPolicy()
    {
        SdkGuildHelper.OpenUrl(settingUIData.privacyPolicyUrl);
    }

    private void OnBgmValueChanged(float value)
    {
        gameSettings.MusicVolume = value;
        bgmIcon.SetState(gameSettings.MusicVolume > 0 ? SettingIconStateHandle.State.On : SettingIconStateHandle.State.Off);
        // Saves on every reported slider value, so a drag saves many times.
        gameSettings.SaveData();
    }

    private void OnSfxValueChanged(float value)
    {
        gameSettings.SfxVolume = value;
        sfxIcon.SetState(gameSettings.SfxVolume > 0 ? SettingIconStateHandle.State.On : SettingIconStateHandle.State.Off);
        gameSettings.SaveData();
    }
}
