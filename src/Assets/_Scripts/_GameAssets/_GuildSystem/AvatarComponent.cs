/*
 * Drives an avatar widget: it toggles a selection highlight, shows a frame sprite chosen by level,
 * and loads an icon sprite asynchronously, where a newer icon request makes any earlier pending
 * one discard its result.
 */
using System;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;

public class AvatarComponent : MonoBehaviour
{
	[SerializeField] private Image imageSelection;
	[SerializeField] private Image imageFrame;
	[SerializeField] private Image imageIcon;
	[SerializeField] private GameObject loadingObject;

	[SerializeField] private Sprite[] levelFrames;

	private int iconRequestId;
	
	public void ShowFrameLevel(int level)
	{
		// Levels are 1-based, so level 3 picks levelFrames[2]; zero, a negative level or one past
		// the array's length hides the frame instead.
		if (level > 0 && level <= levelFrames.Length)
		{
			imageFrame.gameObject.SetActive(true);
			imageFrame.sprite = levelFrames[level - 1];
		}
		else
		{
			HideFrameLevel();
		}
	}
	
	public void HideFrameLevel()
	{
		imageFrame.gameObject.SetActive(false);
	}

	public void SetSelected(bool isSelected)
	{
		imageSelection.gameObject.SetActive(isSelected);
	}

	public async void ApplyImageIcon(string iconPath)
	{
		// Each call takes a new id; if another call starts during the await, the ids no longer
		// match and this result is dropped, leaving the loading indicator to the newer request.
		int requestId = ++iconRequestId;
		try
		{
			if (loadingObject != null)
			{
				loadingObject.gameObject.SetActive(true);
			}
			var spriteResult = await GraphicLoader.Instance.LoadSpriteAsync(iconPath);
			if (requestId != iconRequestId)
			{
				return;
			}
			imageIcon.sprite = spriteResult;
			if (loadingObject != null)
			{
				loadingObject.gameObject.SetActive(false);
			}
		}
		catch (Exception e)
		{
			// A failed load leaves the loading indicator active and the icon sprite unchanged.
			if (loadingObject != null)
			{
				loadingObject.gameObject.SetActive(true);
			}
		}
	}
}
