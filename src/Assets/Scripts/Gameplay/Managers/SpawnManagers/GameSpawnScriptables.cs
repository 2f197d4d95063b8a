using System;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using ScriptableObjectArchitecture;
using UnityEngine;

/// The shared asset holding the local player's unit.
public class AttackableUnitVariable : BaseVariable<IAttackableUnit>
{
}

/// A shared layer mask asset (e.g. the layers a character ray may hit).
public class LayerMaskVariable : BaseVariable<LayerMask>
{
}

/// The live units of the match.
public class AttackableUnitCollection : Collection<AttackableUnit>
{
}

/// The live objects of the match (units, projectiles, vfx).
public class InGameObjectCollection : Collection<InGameObject>
{
}

/// A character prefab the spawn manager pools, under the logic name characters are created by.
[Serializable]
public class CharacterPrefabInfo
{
    public string prefabName;
    public AttackableUnit characterPrefab;
}
