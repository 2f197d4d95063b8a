/*
 * Guide window for the guild season with a description text field and no added behaviour.
 */
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GuideGuildSeasonWindowProperties : WindowProperties
{
}

public class GuideGuildSeasonWindow : AWindowController<GuideGuildSeasonWindowProperties>
{
    [SerializeField] private TMP_Text txtDescription;
}
