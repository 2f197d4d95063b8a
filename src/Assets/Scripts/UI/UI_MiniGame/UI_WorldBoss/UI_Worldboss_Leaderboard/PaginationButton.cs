/*
 * Drives one page-number button. SetIndex stores the page index and its label, a click reports
 * that stored index through onSelect, and SetActive swaps the normal and active images and text
 * colors.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PaginationButton : MonoBehaviour
{
	public System.Action<int> onSelect;
	private int index;
	[SerializeField] private Image imageNormalState;
	[SerializeField] private Image imageActiveState;
	[SerializeField] private TMP_Text textIndex;
	[SerializeField] private Color normalTextColor;
	[SerializeField] private Color activeTextColor;
	[SerializeField] Button button;

	private void Awake()
	{
		button.onClick.AddListener(OnSelect);
	}

    private void OnDestroy()
    {
		button.onClick.RemoveListener(OnSelect);
    }

	private void OnSelect()
    {
		onSelect?.Invoke(index);
    }

	/// <summary>
	/// This is separate from GameObject.SetActive; the button object itself stays active.
	/// </summary>
	public void SetActive(bool value)
    {
		imageNormalState.gameObject.SetActive(!value);
		imageActiveState.gameObject.SetActive(value);
		textIndex.color = value ? activeTextColor : normalTextColor;
	}

	public void SetIndex(int index, string text)
    {
		this.index = index;
		textIndex.text = text;
    }
}
