/*
 * A loading-screen UI manager that adds nothing of its own to BaseUIManager.
 */
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using DG.Tweening;
using Mirai.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CombatSystem.Content;
using ObraVex;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core;

public class LoadingUIManager : BaseUIManager
{

}
