using UnityEngine;
using UnityEngine.UI;
using TMPro;

#if UNITY_EDITOR
using UnityEditor;

#if USE_ADDRESSABLE
using AssetManage = UnityEditor.AddressableAssets.AddressableAssetSettingsDefaultObject;
#endif
#endif

[CreateAssetMenu(fileName = "ScriptableAppVersionConfig.asset", menuName = "Collections/Configs/ScriptableAppVersionConfig", order = 123)]
public class ScriptableAppVersionConfig : SingletonScriptableObject<ScriptableAppVersionConfig>, IResetOnBuild
{
    public void ResetOnBuild()
    {
    }
}
