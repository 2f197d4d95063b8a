/*
 * Shows one buff currently in effect as an icon with a countdown, and destroys its own GameObject
 * when the countdown reaches zero. ApplyData computes the remaining seconds from activation time
 * and duration, and looks up the icon through the buff list in APIManager. A click shows a toast
 * with the description and the countdown text as currently displayed.
 */
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Code.UserData;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdBuffItemHolder : MonoBehaviour
{
	[SerializeField] private Image imageIcon;
	[SerializeField] private TMP_Text textDuration;
	[SerializeField] private Button button;
	/// <summary>
	/// {0} receives the buff description and {1} the current countdown text.
	/// </summary>
	[SerializeField] private string toastTextFormat = "Your <color=#94FF00>{0}</color> will expire in <color=#94FF00>{1}</color>";

	private float remainBuffDuration;
	private AdBuffItemViewData data;

	private void Awake()
	{
		button.onClick.AddListener(OnClicked);
	}

	private void OnDestroy()
	{
		button.onClick.RemoveListener(OnClicked);
	}

	private void Update()
	{
		if (remainBuffDuration > 0)
		{
			remainBuffDuration = Mathf.Max(0, remainBuffDuration - Time.deltaTime);
			if (remainBuffDuration == 0)
			{
				// destroy
				Destroy(gameObject);
				return;
			}
			SetTextTime(remainBuffDuration);
		}
	}

	private void OnClicked()
	{
		ToastNew.Show(string.Format(toastTextFormat, data.buffDescription, textDuration.text), duration: 1.5f);
	}

	public void ApplyData(AdBuffItemViewData dataModel)
	{
		this.data = dataModel;
		
		long unixSecondNow = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);
		// Remaining seconds = activation + duration − now; a result of zero or less leaves Update
		// idle.
		remainBuffDuration = dataModel.buffActiveTime + dataModel.buffDuration - unixSecondNow;

		// Load icon
		foreach (var dbd in APIManager.Data.DailyAdBuffViewModel.currentBuffDatas)
		{
			if (dbd.BuffID == dataModel.buffId)
			{
				var inGameBuff = ContentManager.Instance.GetBuffData(dbd.InGameBuffId);
				if (inGameBuff == null)
					break;
				ApplyBuffIcon(inGameBuff.Icon);
				break;
			}
		}
		
		SetTextTime(remainBuffDuration);
	}

	private void SetTextTime(float remainBuffDuration)
	{
		var span = TimeSpan.FromSeconds(remainBuffDuration);
		textDuration.text = string.Format("{0}m {1}s", span.Minutes, span.Seconds);
	}

	private async void ApplyBuffIcon(string buffIconPath)
	{
		try
		{
			var buffSprite = await GraphicLoader.Instance.LoadSpriteAsync(buffIconPath);
			imageIcon.sprite = buffSprite;
			imageIcon.SetNativeSize();
		}
		catch (Exception)
		{
		}
	}
}
