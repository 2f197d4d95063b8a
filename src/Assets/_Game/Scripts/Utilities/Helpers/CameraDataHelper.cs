/*
 * Builds position and offset vectors and a rotation from the separate per-axis fields of a camera
 * settings object.
 */
using CombatSystem.Core;
using UnityEngine;

namespace Helper
{
    public static class CameraDataHelper
    {
        public static Vector3 GetActiveZonePosition(ICameraSettings settings)
        {
            return new Vector3(settings.ActiveZonePositionX, settings.ActiveZonePositionY, settings.ActiveZonePositionZ);
        }

        public static Vector3 GetCameraOffset(ICameraSettings settings)
        {
            return new Vector3(settings.CameraOffsetX, settings.CameraOffsetY, settings.CameraOffsetZ);
        }

        public static Quaternion GetCameraRotation(ICameraSettings settings)
        {
            // The three rotation fields are read as Euler angles in degrees, which Unity applies
            // in Z, X, Y order.
            return Quaternion.Euler(settings.CameraRotationX, settings.CameraRotationY, settings.CameraRotationZ);
        }
    }
}
