/*
 * Declares one empty, serializable subclass of WindowProperties, and nothing else.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using deVoid.Utils;
using DG.Tweening;
using deVoid.UIFramework;
using ObraVex;
using UnityEngine;
using AirBridge;
using Mirai.Runtime;

/// <summary>
/// It adds no members, and [Serializable] lets Unity serialize its instances.
/// </summary>
[Serializable]
public class LoginWindowProperties : WindowProperties { }
