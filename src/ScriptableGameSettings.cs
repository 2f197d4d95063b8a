/*
 * Holds the settings in one serializable object that is read lazily from JSON in PlayerPrefs,
 * using the asset's defaults when nothing is stored. Setters change only the in-memory copy until
 * SaveData writes it back; music changes also raise events.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// The player's sound and language settings; kept in PlayerPrefs between sessions.
[CreateAssetMenu(fileName = "ScriptableGameSettings", menuName = "Collections/Configs/GameSettings")]
public class ScriptableGameSettings : ScriptableObject
{
    private const string SaveKey = "game_settings";

    [Serializable]
    private class SavedSettings
    {
        public bool useSfx = true;
        public float sfxVolume = 1f;
        public bool useMusic = true;
        public float musicVolume = 1f;
        public int selectedLanguage;
    }

    [SerializeField] private SavedSettings defaults = new SavedSettings();
    private SavedSettings saved;

    public UnityEvent<float> onMusicVolumeChanged = new UnityEvent<float>();
    public UnityEvent<bool> onUseMusicChanged = new UnityEvent<bool>();

    private SavedSettings Saved
    {
        get
        {
            // Loading happens on first access, so no getter or setter ever works on a null object.
            if (saved == null) LoadData();
            return saved;
        }
    }

    public void LoadData()
    {
        var json = PlayerPrefs.GetString(SaveKey, string.Empty);
        // The defaults are round-tripped through JSON, so the loaded object is a separate copy and
        // edits never change the asset's defaults field.
        saved = JsonUtility.FromJson<SavedSettings>(string.IsNullOrEmpty(json) ? JsonUtility.ToJson(defaults) : json);
    }

    public bool UseSfx
    {
        get => Saved.useSfx;
        set => Saved.useSfx = value;
    }

    public float SfxVolume
    {
        get => Saved.sfxVolume;
        set => Saved.sfxVolume = Mathf.Clamp01(value);
    }

    public bool UseMusic
    {
        get => Saved.useMusic;
        set
        {
            // Listeners hear only real changes; setting the same value again raises nothing.
            if (Saved.useMusic == value) return;
            Saved.useMusic = value;
            onUseMusicChanged?.Invoke(value);
        }
    }

    public float MusicVolume
    {
        get => Saved.musicVolume;
        set
        {
            // Listeners get the clamped value; for example, setting 1.5 stores and reports 1.
            Saved.musicVolume = Mathf.Clamp01(value);
            onMusicVolumeChanged?.Invoke(Saved.musicVolume);
        }
    }

    public int SelectedLanguage
    {
        get => Saved.selectedLanguage;
        set => Saved.selectedLanguage = value;
    }

    public void SaveData()
    {
        PlayerPrefs.SetString(SaveKey, JsonUtility.ToJson(Saved));
        PlayerPrefs.Save();
    }
}
