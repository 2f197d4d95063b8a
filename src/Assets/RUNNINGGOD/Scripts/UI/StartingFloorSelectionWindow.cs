/*
 * Shows three buttons for choosing a starting floor and reports the chosen floor through a
 * callback supplied in the properties object. When properties are set, each button's label shows
 * one floor from the array. A click on that button passes the same floor number back through the
 * callback. Listeners are attached and detached through the window controller's add and remove
 * overrides.
 */
using deVoid.UIFramework;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class StartingFloorSelectionWindowProperties : WindowProperties
{
    /// <summary>
    /// Must hold at least three entries, because index 0, 1 and 2 map to the first, second and
    /// third button.
    /// </summary>
    public int[] floors;
    /// <summary>
    /// May be null, since every click handler invokes it with ?., so a null callback makes clicks
    /// do nothing.
    /// </summary>
    public Action<int> onSelectFloor;

    public StartingFloorSelectionWindowProperties(int[] floors, Action<int> onSelectFloor)
    {
        this.floors = floors;
        this.onSelectFloor = onSelectFloor;
    }
}

public class StartingFloorSelectionWindow : AWindowController<StartingFloorSelectionWindowProperties> 
{
    [SerializeField] private Button buttonSelection1;
    [SerializeField] private Button buttonSelection2;
    [SerializeField] private Button buttonSelection3;

    protected override void OnPropertiesSet()
    {
        // For example, floors {1, 5, 10} give the labels "1 F", "5 F" and "10 F".
        buttonSelection1.GetComponentInChildren<TMP_Text>().text = $"{Properties.floors[0]} F";
        buttonSelection2.GetComponentInChildren<TMP_Text>().text = $"{Properties.floors[1]} F";
        buttonSelection3.GetComponentInChildren<TMP_Text>().text = $"{Properties.floors[2]} F";
    }

    protected override void AddListeners()
    {
        buttonSelection1.onClick.AddListener(OnSelection1Clicked);
        buttonSelection2.onClick.AddListener(OnSelection2Clicked);
        buttonSelection3.onClick.AddListener(OnSelection3Clicked);
    }

    protected override void RemoveListeners()
    {
        buttonSelection1.onClick.RemoveListener(OnSelection1Clicked);
        buttonSelection2.onClick.RemoveListener(OnSelection2Clicked);
        buttonSelection3.onClick.RemoveListener(OnSelection3Clicked);
    }

    private void OnSelection1Clicked()
    {
        Properties.onSelectFloor?.Invoke(Properties.floors[0]);
    }

    private void OnSelection2Clicked()
    {
        Properties.onSelectFloor?.Invoke(Properties.floors[1]);
    }

    private void OnSelection3Clicked()
    {
        Properties.onSelectFloor?.Invoke(Properties.floors[2]);
    }
}
