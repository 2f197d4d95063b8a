/*
 * Asset listing avatar image strings, read by index and Count in the avatar picker.
 */
using ScriptableObjectArchitecture;
using UnityEngine;

[CreateAssetMenu(fileName = "SciptableGuildAvatarConfig", menuName = "Guild/Data/SciptableGuildAvatarConfig", order = 0)]
public class ScriptableGuildAvatarConfig : Collection<string>
{
}
