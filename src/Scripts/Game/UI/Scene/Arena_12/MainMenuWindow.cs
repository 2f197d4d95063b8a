/*
 * Declares an empty Unity component class with no fields, methods or behavior of its own.
 */
using DG.Tweening;
using Doozy.Runtime.UIManager.Components;
using UnityEngine;
using TMPro;

namespace Game.UI {
    public class MainMenuWindow : MonoBehaviour {
    }
}
