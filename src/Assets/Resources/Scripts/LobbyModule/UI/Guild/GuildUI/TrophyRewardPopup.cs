/*
 * Fills one text from the properties each time they are set, and wires the close button through
 * the listener hooks the window base calls.
 */
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// The "trophies received" popup: the trophies (out of today's limit, when there is one); closing it runs OnClose.
public class TrophyRewardPopup : AWindowController<TrophyRewardPopupProperties>
{
    [SerializeField] private TMP_Text textTrophy;
    [SerializeField] private string textTrophyLimitFormat = "{0}/{1}";
    [SerializeField] private Button btnClose;

    protected override void AddListeners()
    {
        btnClose.onClick.AddListener(OnCloseClicked);
    }

    protected override void RemoveListeners()
    {
        btnClose.onClick.RemoveListener(OnCloseClicked);
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // A limit of zero or below shows the bare count; for example, trophy 3 with limit 10 gives
        // "3/10" in the default format, while limit 0 gives "3".
        textTrophy.text = Properties.limit > 0 ? string.Format(textTrophyLimitFormat, Properties.trophy, Properties.limit) : Properties.trophy.ToString();
    }

    private void OnCloseClicked()
    {
        UI_Close();
        // OnClose runs only after UI_Close has been called.
        Properties.OnClose?.Invoke();
    }
}
