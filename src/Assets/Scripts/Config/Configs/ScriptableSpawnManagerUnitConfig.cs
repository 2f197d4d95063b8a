/*
 * Defines an editor-creatable asset that is a collection of CharacterPrefabInfo entries, adding no
 * members.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ScriptableSpawnManagerUnitConfig.asset", menuName = "Collections/Configs/SpawnManagerUnitConfig", order = 123)]
public class ScriptableSpawnManagerUnitConfig : ScriptableObjectArchitecture.Collection<CharacterPrefabInfo>
{
}
