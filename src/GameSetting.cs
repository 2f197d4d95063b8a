/*
 * Holds two user settings: an age, and the tutorial step kept as a string.
 */
using UnityEngine;

[System.Serializable]
public class GameSettingModel
{
	public int userAge;
	public string stepTutorial;
}
