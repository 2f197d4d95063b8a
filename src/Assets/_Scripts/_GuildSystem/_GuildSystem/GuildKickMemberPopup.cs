/*
 * Popup properties that carry a user name and a kick confirmation callback taking a string.
 */
using System;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GuildKickMemberPopupProperties : WindowProperties
{
	public string userName;
	public Action<string> onConfirmKick;
}
