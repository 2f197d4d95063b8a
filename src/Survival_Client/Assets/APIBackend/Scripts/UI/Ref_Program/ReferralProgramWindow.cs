/*
 * Switches between the referral and invite panels using a list of toggles. AddListeners turns
 * every toggle off and routes OnOn to OnChangeTab, and Start turns the first toggle on.
 */
using System.Collections.Generic;
using deVoid.UIFramework;
using Lean.Gui;
using UnityEngine;

public class ReferralProgramWindow : AWindowController
{
    [SerializeField] private List<LeanToggle> listToggleTab;
    [SerializeField] private ReferralPanel panelReferral;
    [SerializeField] private InviteReferralPanel panelInvite;

    protected override void AddListeners()
    {
        base.AddListeners();

        foreach (LeanToggle toggle in listToggleTab)
        {
            toggle.TurnOff();
            toggle.OnOn.RemoveAllListeners();
            toggle.OnOn.AddListener(OnChangeTab);
        }
    }

    private void Start()
    {
        listToggleTab[0].TurnOn();
    }

    private void OnChangeTab()
    {
        // Index 0 opens the referral panel; any other index, including -1 when no toggle is on,
        // opens the invite panel.
        int tabIndex = listToggleTab.FindIndex(x => x.On);

        if (tabIndex == 0)
        {
            panelReferral.Open();
            panelInvite.Close();
        }
        else
        {
            panelReferral.Close();
            panelInvite.Open();
        }
    }
}
