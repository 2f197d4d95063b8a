/*
 * Pairs a part name with the Unity Renderer that draws that part.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IGraphicPartData
    {
        string Name { get; }
        Renderer Graphic { get; }
    }

}
