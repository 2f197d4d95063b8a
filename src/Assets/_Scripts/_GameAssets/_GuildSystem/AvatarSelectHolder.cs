/*
 * Wraps the avatar grid as a popup. Callers set the datasource and delegate, then call Show; Show
 * waits for both before it activates and initializes the grid. Confirm raises onConfirmAvatar and
 * hides the popup. Close only hides it.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AvatarSelectHolder : MonoBehaviour
{
	[SerializeField] private Button buttonClose;
	[SerializeField] private AvatarBrowserScrollView avatarBrowserScrollView;
	[SerializeField] private Button buttonConfirm;

	public UnityEvent onConfirmAvatar { get; } = new UnityEvent();

	private void Awake()
	{
		buttonClose.onClick.AddListener(OnCloseClicked);
		buttonConfirm.onClick.AddListener(OnConfirmClicked);
	}
	
	private void OnDestroy()
	{
		buttonClose.onClick.RemoveListener(OnCloseClicked);
		buttonConfirm.onClick.RemoveListener(OnConfirmClicked);
	}

	public void SetDatasource(IAvatarBrowserDatasource browserDatasource)
	{
		avatarBrowserScrollView.Datasource = browserDatasource;
	}

	public void SetDelegate(IAvatarBrowserDelegate browserDelegate)
	{
		avatarBrowserScrollView.Delegate = browserDelegate;
	}

	public async void Show()
	{
		// Polls every Update until both datasource and delegate are set, because Init and
		// RefreshView read them.
		await UniTask.WaitUntil(() => avatarBrowserScrollView.Datasource != null && avatarBrowserScrollView.Delegate != null,
			PlayerLoopTiming.Update);
		gameObject.SetActive(true);
		if (!avatarBrowserScrollView.IsInitialized)
		{
			// Init runs only once; later calls to Show reuse the initialized grid.
			avatarBrowserScrollView.Init();
		}

		// Waits until the grid reports initialized before RefreshView, because RefreshView resets
		// items on the grid.
		await UniTask.WaitUntil(() => avatarBrowserScrollView.IsInitialized,
			PlayerLoopTiming.Update);
		avatarBrowserScrollView.RefreshView();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void OnCloseClicked()
	{
		Hide();
	}

	private void OnConfirmClicked()
	{
		// Listeners run before Hide, so they see the popup while it is still active.
		onConfirmAvatar?.Invoke();
		Hide();
	}

	public void RefreshView()
	{
		avatarBrowserScrollView.Refresh();
	}
}
