using System;
using ScriptableObjectArchitecture;
using UnityEngine.AddressableAssets;

namespace CombatSystem.GamePlay
{
    /// An Addressables asset under the label the loaders look it up by (a map id, a model or sound path).
    [Serializable]
    public class LabeledAssetReference
    {
        public string label;
        public AssetReference assetReference;
    }

    /// The labelled asset references one loader may load.
    public class AddressableAssetReferenceConfig : Collection<LabeledAssetReference>
    {
    }
}
