/*
 * Listens to the UI view signal stream while enabled. Whenever a view is shown, it turns the main
 * menu manager's window layer on if the shown view is the TestBasicVerticalNavigation window, and
 * off for any other view. Each show starts a new delayed task and cancels the previous one, so
 * only the latest request changes the layer.
 */
using System;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Containers;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Game.UI
{
    public class UIWindowAdapter : BaseStreamListener
    {
        private System.Threading.CancellationTokenSource _cts;
        
        private void OnEnable()
        {
            Connect();
        }

        private void OnDisable()
        {
            Disconnect();
        }

        protected override void ConnectReceiver() => UIView.stream.ConnectReceiver(receiver);
        protected override void DisconnectReceiver() => UIView.stream.DisconnectReceiver(receiver);

        protected override void ProcessSignal(Signal signal)
        {
            // Ignores signals without a value or whose value is not view signal data.
            if (!signal.hasValue)
            {
                return;
            }

            if (signal.valueAsObject is not UIViewSignalData signalData)
            {
                return;
            }
            
            // Hide signals are ignored, so the layer keeps its state until the next show.
            if (signalData.execute is ShowHideExecute.Show or ShowHideExecute.InstantShow)
            {
                SetUIFrameVisible(signalData.viewName == UIViewId.Window.TestBasicVerticalNavigation.ToString());
            }
        }

        private async void SetUIFrameVisible(bool value, float delay = 0)
        {
            if (_cts == null)
            {
                _cts = new System.Threading.CancellationTokenSource();
            }
            else
            {
                // Cancelling the earlier source makes a call that is still waiting end in
                // OperationCanceledException, which the catch below ignores.
                _cts.Cancel();
                _cts = new System.Threading.CancellationTokenSource();
            }

            try
            {
                await UniTask.Delay(TimeSpan.FromSeconds(delay), cancellationToken: _cts.Token);
                
                // Searches inactive objects too. If the manager or the layer is missing, nothing
                // happens.
                var manager = Object.FindObjectOfType<MainMenuUiManager>(true);
                if (manager != null)
                {
                    var windowLayer = manager.GetComponentInChildren<WindowUILayer>(true);
                    if (windowLayer != null)
                    {
                        windowLayer.gameObject.SetActive(value);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
