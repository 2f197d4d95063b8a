/*
 * A page-number toggle: Init stores a zero-based page index, shows it one-based, and makes turning
 * the toggle on report that index through OnChangePage.
 */
using System;
using CombatSystem.Content.Scriptable;
using Lean.Gui;
using TMPro;
using UnityEngine;

public class ItemUIPageIndex : MonoBehaviour
{
    public LeanToggle myToggle;
    public Action<int> OnChangePage;

    [SerializeField]
    private TMP_Text txtPage;


    private int _pageIndex;

    public void Init(int pageIndex)
    {
        _pageIndex = pageIndex;
        txtPage.text = (pageIndex + 1).ToString();
        myToggle.TurnOff();
        // Clearing first means a second Init replaces the page callback instead of stacking
        // another one.
        myToggle.OnOn.RemoveAllListeners();
        myToggle.OnOn.AddListener(()=>
        {
            OnChangePage?.Invoke(_pageIndex);
        });
    }

    public void OnClickPage()
    {
        myToggle.TurnOn();
    }
}
