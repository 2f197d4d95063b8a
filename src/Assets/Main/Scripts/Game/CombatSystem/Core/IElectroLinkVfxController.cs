/*
 * Visual effect drawing a link between two transforms set as connectors.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IElectroLinkVfxController
    {
        void SetConnectors(Transform transform1, Transform transform2);
    }
}
