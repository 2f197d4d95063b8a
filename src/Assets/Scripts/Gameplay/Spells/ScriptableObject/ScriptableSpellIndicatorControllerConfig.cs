/*
 * Defines an editor-creatable asset that is a collection of SpellIndicatorControllerInfo entries,
 * adding no members of its own.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ScriptableSpellIndicatorControllerConfig.asset", menuName = "Collections/Configs/SpellIndicatorControllerConfig", order = 123)]
public class ScriptableSpellIndicatorControllerConfig : ScriptableObjectArchitecture.Collection<SpellIndicatorControllerInfo>
{
}
