/*
 * Switches a password input between masked and plain text and shows the matching icon: sprOn while
 * masked, sprOff while plain. Init resets the input to masked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirai;

public class TogglePassword : MonoBehaviour
{
	[SerializeField] private Image icnToggle;
	
	[SerializeField] private Sprite sprOn;
	[SerializeField] private Sprite sprOff;
	[SerializeField] private TMP_InputField inputFieldPassword;

	public void Init()
	{
		inputFieldPassword.contentType = TMP_InputField.ContentType.Password;

		// After Init this is always sprOn, since the type was just set to Password.
		icnToggle.sprite = inputFieldPassword.contentType == TMP_InputField.ContentType.Password ? sprOn : sprOff;
		icnToggle.SetNativeSize();
	}

	public void Toggle()
	{
		if (inputFieldPassword.contentType == TMP_InputField.ContentType.Password)
		{
			inputFieldPassword.contentType = TMP_InputField.ContentType.Standard;
		}
		else
		{
			inputFieldPassword.contentType = TMP_InputField.ContentType.Password;
		}
		
		icnToggle.sprite = inputFieldPassword.contentType == TMP_InputField.ContentType.Password ? sprOn : sprOff;
		icnToggle.SetNativeSize();

		// Redraws the input's visible text so the new content type shows at once.
		inputFieldPassword.ForceLabelUpdate();
	}
}
