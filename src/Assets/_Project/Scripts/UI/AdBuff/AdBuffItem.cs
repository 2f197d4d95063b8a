/*
 * Shows one ad-buff row and keeps it current while on screen. ApplyData fills the description,
 * remaining daily uses and icon. It then shows a greyed "Out of turn" status, the watch-ad button,
 * or a running countdown while the buff is in effect. Update ticks that countdown each frame and
 * re-runs ApplyData with the stored model at zero, so the row returns to its idle state.
 */
using CombatSystem.GamePlay;
using CombatSystem.Quest;
using Code.UserData;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdBuffItem : MonoBehaviour
{
	/// <summary>
	/// Set by the scroll view and invoked with Index, which is updated whenever the row is rebound.
	/// </summary>
	public Action<int> onViewAd;
    public int Index { get; private set; }
    
	[SerializeField] private Image imageIcon;
	[SerializeField] private TMP_Text textDescription;
	private string textLimitFormat = "{0}/{1}";
	[SerializeField] private TMP_Text textBuffDuration;
	[SerializeField] private TMP_Text textDailyLimit;
	[SerializeField] private Image imageTurn;
	[SerializeField] private Sprite normalTurnSprite;
	[SerializeField] private Sprite outOfTurnSprite;
	[SerializeField] private UltimateButton buttonWatchAds;
	[SerializeField] private UltimateButton buttonStatus;
	[SerializeField] private GameObject buffDurationHolder;

	private AdBuffItemViewData model;
	
	private float remainBuffDuration;
	
	private void Awake()
	{
		buttonWatchAds.onClick.AddListener(OnWatchAdClicked);
	}

	private void OnDestroy()
	{
		buttonWatchAds.onClick.RemoveListener(OnWatchAdClicked);
	}

	private void Update()
	{
		if (remainBuffDuration > 0)
		{
			remainBuffDuration = Mathf.Max(0, remainBuffDuration - Time.deltaTime);
			// Mathf.Max clamps to exactly zero, so this equality is reached once per expiry; after
			// that the outer check stops the tick.
			if (remainBuffDuration == 0)
			{
				// reload data
				ApplyData(Index, model);
			}
			SetTextTime(remainBuffDuration);
		}
	}

	private void OnWatchAdClicked()
	{
		onViewAd?.Invoke(Index);
	}

	public async void ApplyData(int index, AdBuffItemViewData dataModel)
	{
		Index = index;
		model = dataModel;
		textDescription.text = dataModel.buffDescription;
		textBuffDuration.text = dataModel.buffDuration.ToString();
		// Shows uses left over the limit: a limit of 3 with 1 claimed gives "2/3".
		textDailyLimit.text = string.Format(textLimitFormat, dataModel.buffLimit - dataModel.buffCurrent, dataModel.buffLimit);
		imageTurn.sprite = (dataModel.buffLimit - dataModel.buffCurrent == 0) ? outOfTurnSprite : normalTurnSprite;
		
		ApplyBuffIcon(dataModel.buffIconPath);

		long unixSecondNow = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);
		// In effect only if flagged and fewer than buffDuration seconds have passed since
		// buffActiveTime; both are compared in Unix seconds.
		var isAffecting = dataModel.isActivating && (unixSecondNow - dataModel.buffActiveTime) < dataModel.buffDuration;

		if((dataModel.buffLimit - dataModel.buffCurrent == 0) && !isAffecting) {
			buttonWatchAds.gameObject.SetActive(false);
			buttonStatus.gameObject.SetActive(true);
			buttonStatus.SetState(UltimateButton.State.grey, false);
			buffDurationHolder.gameObject.SetActive(false); 
			buttonStatus.SetText("Out of turn");
		}
		else {
			buttonStatus.gameObject.SetActive(false);
			buttonWatchAds.gameObject.SetActive(!isAffecting);
			buttonWatchAds.SetState(UltimateButton.State.yellow, true);
			buffDurationHolder.gameObject.SetActive(isAffecting);
			if(isAffecting) {
				// Example: activated at 1000, duration 600, now 1300 gives 300 seconds, shown as
				// "5m 0s".
				remainBuffDuration = dataModel.buffActiveTime + dataModel.buffDuration - unixSecondNow;
				SetTextTime(remainBuffDuration);
			}
		}
	}

	private void SetTextTime(float remainBuffDuration)
	{
		// Only the minutes and seconds components are shown, so 125 seconds reads "2m 5s".
		var span = TimeSpan.FromSeconds(remainBuffDuration);
		textBuffDuration.text = string.Format("{0}m {1}s", span.Minutes, span.Seconds);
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
