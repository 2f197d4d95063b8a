/*
 * Forwards a press through onSelect with the tab itself as the argument, and on Active switches
 * between the selected and normal visuals. Active also scales the tab to selectedScale or back to
 * 1, either at once or with a DOTween scale tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// A difficulty tab of the chapter selection: tells the window when pressed and shows whether it is the chosen one.
public class ButtonDifficult : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private GameObject objSelected;
    [SerializeField] private GameObject objNormal;
    [SerializeField] private float selectedScale = 1.1f;
    [SerializeField] private float animationDuration = 0.2f;

    public UnityEvent<ButtonDifficult> onSelect = new UnityEvent<ButtonDifficult>();

    private void Awake()
    {
        if (button != null) button.onClick.AddListener(OnClicked);
    }

    private void OnDestroy()
    {
        if (button != null) button.onClick.RemoveListener(OnClicked);
        DOTween.Kill(transform);
    }

    public void Active(bool selected, bool animate)
    {
        if (objSelected != null) objSelected.SetActive(selected);
        if (objNormal != null) objNormal.SetActive(!selected);
        var scale = Vector3.one * (selected ? selectedScale : 1f);
        // Killing the running tween first keeps an older, unfinished tween from finishing after
        // the new scale is set, for example a deselect that arrives while the grow animation is
        // still running.
        DOTween.Kill(transform);
        if (animate) transform.DOScale(scale, animationDuration);
        else transform.localScale = scale;
    }

    private void OnClicked()
    {
        onSelect.Invoke(this);
    }
}
