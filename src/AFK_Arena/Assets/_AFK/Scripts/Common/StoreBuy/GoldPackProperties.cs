/*
 * Empty serializable properties type that parameterizes the gold pack window controller.
 */
using System;
using UnityEngine;
using deVoid.UIFramework;
[Serializable]
public class GoldPackProperties : WindowProperties { }
