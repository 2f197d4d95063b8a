/*
 * Confirmation popup for kicking a member. It fills the name into the warning text and pre-fills
 * an editable reason; on confirm it closes itself, then passes the reason text to the caller's
 * callback.
 */
using TMPro;
using deVoid.UIFramework;
using UnityEngine;

public class GuildKickMemberPopup : AWindowController<GuildKickMemberPopupProperties>
{
    [SerializeField] private TMP_Text textContent;
    [SerializeField] private TMP_InputField inputReason;
    private string textContentFormat = "Are you sure you want to kick {0}? {0} cannot rejoin the Guild without your approval.";
    
    [SerializeField] private string defaultReason = "You have not been earning enough trophies to continue be a part of this Guild";

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // {0} appears twice in the format, so the name fills both places.
        textContent.text = string.Format(textContentFormat, Properties.userName);
        inputReason.text = defaultReason;
    }

    public void OnClickConfirm()
    {
        UI_Close();
        Properties.onConfirmKick?.Invoke(inputReason.text);
    }
}
