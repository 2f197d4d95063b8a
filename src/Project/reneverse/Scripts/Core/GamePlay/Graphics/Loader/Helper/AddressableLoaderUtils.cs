/*
 * Finds the asset reference whose label matches a given string by scanning a reference config in
 * order.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace CombatSystem.GamePlay
{
    public class AddressableLoaderUtils
    {
        public static AssetReference GetReference(string label, AddressableAssetReferenceConfig config)
        {
            foreach (var labeledReference in config)
            {
                // The first entry with a matching label wins, so later duplicates are never
                // returned.
                if (labeledReference.label.Equals(label))
                {
                    return labeledReference.assetReference;
                }
            }

            // Null signals that no entry carries the label.
            return null;
        }
    }
}
