/*
 * Serialized settings for a spell's range indicator: shape, dimensions, position offset, color and
 * timing. GetSizeRaycast turns the shape settings into a scale vector, shortening a rectangle when
 * a sphere cast meets an obstacle that stops bullets.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace CombatSystem.Content
{
    [System.Serializable]
    public class SpellRangeIndicator : ISpellRangeIndicatorConfig
    {
        [field: SerializeField]
        public float StartTime { get; set; }

        [field: SerializeField]
        public float Duration { get; set; }

        [field: SerializeField]
        public SpellRangeIndicatorShapeType ShapeType { get; set; }

        [field: SerializeField]
        public float Radius { get; set; }

        [field: SerializeField]
        public float ConeAngle { get; set; }

        [field: SerializeField]
        public float SizeX { get; set; }

        [field: SerializeField]
        public float SizeY { get; set; }

        [field: SerializeField]
        public float PositionOffsetX { get; set; }

        [field: SerializeField]
        public float PositionOffsetY { get; set; }

        [field: SerializeField]
        public float PositionOffsetZ { get; set; }

        [field: SerializeField]
        public Color Color { get; set; }

        /// <summary>
        /// Returns the indicator's scale when cast from originPos along dir. Example: a Rectangle
        /// with SizeX 2 and SizeY 10 whose cast hits a blocking obstacle 4 units out yields (2, 4,
        /// 1); with no such hit it yields (2, 10, 1).
        /// </summary>
        public Vector3 GetSizeRaycast(Vector3 originPos, Vector3 dir)
        {
            var actualSizeY = this.SizeY;
            var layerObstacle = LayerMask.GetMask("Obstacle");
            // The cast uses a sphere half the rectangle's width, so the full width is tested, and
            // reaches no farther than SizeY, the rectangle's length; Circle and Cone shapes skip
            // it.
            if (this.ShapeType == SpellRangeIndicatorShapeType.Rectangle &&
                Physics.SphereCast(originPos, this.SizeX * 0.5f, dir, out var hitInfo, this.SizeY, layerObstacle))
            {
                var obstacle = hitInfo.transform.GetComponent<Obstacle>();
                // A hit on the Obstacle layer with no Obstacle component, or with one that lets
                // bullets through, leaves the full length.
                if (obstacle != null &&
                    obstacle.PreventBulletGoThrough)
                {
                    actualSizeY = hitInfo.distance;
                }
            }

            var size = Vector3.one;

            // Circle and Cone both scale uniformly by Radius; any other shape keeps Vector3.one.
            switch (this.ShapeType)
            {
                case SpellRangeIndicatorShapeType.Rectangle:
                    size = new Vector3(x: this.SizeX, y: actualSizeY, z: 1f);
                    break;

                case SpellRangeIndicatorShapeType.Circle:
                    size = Vector3.one * this.Radius;
                    break;

                case SpellRangeIndicatorShapeType.Cone:
                    size = Vector3.one * this.Radius;
                    break;
            }

            return size;
        }
    }
}
