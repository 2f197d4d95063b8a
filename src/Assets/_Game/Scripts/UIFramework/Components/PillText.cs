/*
 * Exposes the label of a TMP text as a string property.
 */
using TMPro;
using UnityEngine;

public class PillText : MonoBehaviour
{
    [SerializeField] private TMP_Text text;

    public string Text
    {
        get => text.text;
        set => text.text = value;
    }
}
