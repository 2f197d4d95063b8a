/*
 * Camera control contract built around a Unity Camera and loaded ICameraSettings, with target
 * following, smoothing, offset and rotation setters.
 */
using UnityEngine;
namespace CombatSystem.Core
{
	public interface ICameraController
	{
		ICameraSettings CurrentSettings { get; }

		Camera MainCamera { get; }

		float SmoothSpeed { get; }

		void FollowTarget(Transform target, float time);

		void SetTarget(Transform target);

		void StopFollowingTarget();

		void LoadSettings(ICameraSettings settings);

		void SetSmoothSpeed(float value);

		void SetCameraOffset(Vector3 offset);

		void SetCameraRotation(Quaternion rotation);
	}
}
