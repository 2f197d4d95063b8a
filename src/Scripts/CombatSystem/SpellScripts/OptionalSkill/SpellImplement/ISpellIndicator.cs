/*
 * Controls a spell indicator: its rectangle size, position, rotation, radius and cone angle, its
 * config, drawing from an actor position and direction through Visualize, and Show and Hide.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    // use for developer
    public interface ISpellIndicator
    {
        /// <summary>
        /// A value of -1 is what a caller gets when it leaves out width or height.
        /// </summary>
        void SetSizeRect(float width = -1, float height = -1);
        void SetPosition(Vector3 position);
        void SetRotation(float yRotation); // isRotate Spell
        void SetRadius(float radius);
        void SetAngleOfCone(float angleInDegree);
        void SetIndicatorConfig(ISpellIndicatorConfig indicatorConfig);
        void Visualize(Vector3 actorPosition, Vector2 direction);
        void Show();
        void Hide();
    }
}
