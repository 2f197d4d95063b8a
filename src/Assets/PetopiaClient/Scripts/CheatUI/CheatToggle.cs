/*
 * Wraps a Toggle and its Text label, so cheat panels can spawn it from a prefab and set its label
 * and group without reaching into child objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheatToggle : MonoBehaviour
{
    public string Label
    {
        get => textLabel.text;
        set => textLabel.text = value;
    }
    
    public ToggleGroup Group
    {
        get => toggle.group;
        set => toggle.group = value;
    }
    
    public Toggle Toggle => toggle;

    [SerializeField] private Text textLabel = default;
    [SerializeField] private Toggle toggle = default;
}
