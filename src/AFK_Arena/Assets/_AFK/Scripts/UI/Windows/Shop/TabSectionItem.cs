/*
 * Holds one shop tab, setting its title and toggle group and switching its toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class TabSectionItem : MonoBehaviour
{
    [SerializeField]
    private TMP_Text textTitle;
    [SerializeField]
    private Toggle toggle;
    public Toggle Toggle => toggle;

    public void SetData(string title, ToggleGroup group)
    {
        this.textTitle.text = title;
        // Joining a ToggleGroup makes this tab mutually exclusive with the other tabs in that
        // group.
        this.toggle.group = group;
    }

    public void Active(bool isOn, bool silent)
    {
        if (silent)
        {
            // Changes the state without firing the toggle's onValueChanged listeners.
            this.toggle.SetIsOnWithoutNotify(isOn);
        }
        else
        {
            this.toggle.isOn = isOn;
        }
    }
}
