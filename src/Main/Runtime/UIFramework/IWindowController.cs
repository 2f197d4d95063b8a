/*
 * Extends the screen contract for windows with popup, darken, focus-loss hiding and queue priority
 * values, and gives window properties matching setters plus a flag to suppress prefab properties.
 */
using UnityEngine;

namespace deVoid.UIFramework
{
    public interface IWindowController: IUIScreenController
    {
        bool HideOnForegroundLost { get; }
        bool IsPopup { get; }
        bool IsHideDarken { get; }
        WindowPriority WindowPriority { get; }
        IScreenProperties GetProperties();
    }

    public interface IWindowProperties : IScreenProperties
    {
        WindowPriority WindowQueuePriority { get; set; }
        bool HideOnForegroundLost { get; set; }
        bool IsPopup { get; set; }
        bool IsHideDarken { get; set; }
        bool SuppressPrefabProperties { get; set; }
    }

    public enum WindowPriority
    {
        /// <summary>
        /// ForceForeground is the first member, so it is the priority a window gets when none is
        /// set.
        /// </summary>
        ForceForeground,

        Enqueue
    }
}
