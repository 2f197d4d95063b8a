/*
 * A label and value row for a modified grid list. Each setter writes both the on-screen text and a
 * serialized property, so the property mirrors what is displayed.
 */
using static ModifiedGridListView;
using TMPro;
using UnityEngine;

public class HeroDetailInfoItem : MonoBehaviour, IModifiedGridListViewItem
{
    [SerializeField] private TMP_Text textLabel;
    [SerializeField] private TMP_Text textValue;

    [field: SerializeField] public string Label { get; set; }
    [field: SerializeField] public string Value { get; set; }

    public void SetLabel(string label)
    {
        // The chained assignment stores the label and shows it in one step.
        textLabel.text = Label = label;
    }

    public void SetValue(string value)
    {
        textValue.text = Value = value;
    }
}
