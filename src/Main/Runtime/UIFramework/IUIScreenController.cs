/*
 * Defines the contract a UI screen controller follows: an ID, visibility, show and hide calls, and
 * callbacks raised when transitions finish, on close requests and on destruction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace deVoid.UIFramework
{
    public interface IUIScreenController
    {
        string ScreenId { get; set; }
        bool IsVisible { get; }

        void Show(IScreenProperties props = null);
        void Hide(bool animate = true);
        
        Action<IUIScreenController> InTransitionFinished { get; set; }
        Action<IUIScreenController> OutTransitionFinished { get; set; }
        Action<IUIScreenController> CloseRequest { get; set; }
        Action<IUIScreenController> ScreenDestroyed { get; set; }
    }
}
