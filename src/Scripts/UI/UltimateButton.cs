/*
 * SetState stores the state, sets interactivity and restyles the background from the first
 * matching entry in the looks list, while SetText shows the label and sets its text.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// A button with a label and a few looks (grey, yellow, green, normal, disabled) picked by SetState.
public class UltimateButton : MonoBehaviour
{
    public enum State
    {
        grey,
        yellow,
        green,
        normal,
        Normal,
        Disabled
    }

    [Serializable]
    public class StateLook
    {
        public State state;
        public Sprite sprite;
        public Color color = Color.white;
    }

    [SerializeField] private Button button;
    [SerializeField] private Image imageBackground;
    [SerializeField] private TMP_Text text;
    [SerializeField] private List<StateLook> looks = new List<StateLook>();

    public State CurrentState { get; private set; } = State.normal;

    public Button.ButtonClickedEvent onClick => Btn.onClick;

    /// <summary>
    /// Resolved lazily: the serialized reference, else a Button on this object, else a newly added
    /// one, so onClick and SetState always have a button to use.
    /// </summary>
    private Button Btn
    {
        get
        {
            if (button == null) button = GetComponent<Button>();
            if (button == null) button = gameObject.AddComponent<Button>();
            return button;
        }
    }

    public void SetState(State state, bool interactable = true)
    {
        CurrentState = state;
        Btn.interactable = interactable;
        // Without a background image only the state and interactivity change.
        if (imageBackground == null) return;
        imageBackground.gameObject.SetActive(true);
        var look = looks.Find(l => l.state == state);
        if (look != null && look.sprite != null) imageBackground.sprite = look.sprite;
        // A matching look sets the colour; with none, grey and Disabled get Color.gray and the
        // rest white, and the sprite is kept whenever the look has none.
        imageBackground.color = look != null ? look.color : IsGrey(state) ? Color.gray : Color.white;
    }

    public void SetText(string value)
    {
        if (text == null) return;
        text.gameObject.SetActive(true);
        text.text = value;
    }

    private static bool IsGrey(State state)
    {
        return state == State.grey || state == State.Disabled;
    }
}
