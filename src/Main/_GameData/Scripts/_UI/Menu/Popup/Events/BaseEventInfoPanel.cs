using UnityEngine;
using UnityEngine.UI;

/// The rules page of an event window; its close button hides it again.
public class BaseEventInfoPanel : APanel
{
    [SerializeField] protected Button btnClose;

    private void Awake()
    {
        btnClose.onClick.AddListener(Close);
    }

    private void OnDestroy()
    {
        btnClose.onClick.RemoveAllListeners();
    }
}
