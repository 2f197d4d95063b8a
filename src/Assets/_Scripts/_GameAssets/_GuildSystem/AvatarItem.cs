/*
 * Draws one avatar cell, with its highlight and image, and raises onSelected with the grid index
 * the cell last received.
 */
using System;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AvatarItem : MonoBehaviour
{
	[SerializeField] Button button;
	[SerializeField] AvatarComponent guildAvatarComponent;

	public UnityEvent<int> onSelected = new UnityEvent<int>();
	public int Index { get; private set; }

	private void Awake()
	{
		button.onClick.AddListener(OnClicked);
	}

	private void OnDestroy()
	{
		button.onClick.RemoveListener(OnClicked);
	}

	private void OnClicked()
	{
		onSelected?.Invoke(Index);
	}

	public void LoadData(AvatarModel data, int index)
	{
		guildAvatarComponent.SetSelected(data.isTemporarySelected);
		guildAvatarComponent.ApplyImageIcon(data.imageUrl);
		// Index is stored on every load because recycled cells show different items, so a click
		// always reports the index of the current model.
		Index = index;
	}
}
