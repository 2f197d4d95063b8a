/*
 * A serializable holder for row colors keyed by TypeColorRow and for two shared materials.
 */
using UnityEngine;

[System.Serializable]
public class VisualConfigSOData
{
    [SerializeField] private GenericDictionary<TypeColorRow, Color> dictColorRow;

    public GameMaterialConfig materialConfig;

    public Color GetColorRow(TypeColorRow type)
    {
        if (dictColorRow.TryGetValue(type, out var color))
        {
            return color;
        }

        // A type with no entry falls back to the color stored for WHITE.
        return dictColorRow[TypeColorRow.WHITE];
    }
}

[System.Serializable]
public class GameMaterialConfig
{
    public Material matMainFontDefault;
    public Material matDisableObject;
}
