using UnityEngine;

/// What the setting window offers: the languages to pick from and the legal links.
[CreateAssetMenu(fileName = "ScriptableSettingUIData", menuName = "Collections/Configs/SettingUIData")]
public class ScriptableSettingUIData : ScriptableObject
{
    public string[] supportLanguages = { "English" };
    public string termOfServiceUrl;
    public string privacyPolicyUrl;
}
