/*
 * One camera configuration as flat mutable values, with offset, active zone position and rotation
 * each split into separate X, Y and Z floats.
 */
namespace CombatSystem.Core
{
	public interface ICameraSettings
	{
		int CameraID { get; set; }
		float FieldOfView { get; set; }
		float SmoothSpeed { get; set; }
		float ActiveZoneWidth { get; set; }
		float ActiveZoneHeight { get; set; }
		float CameraOffsetX { get; set; }
		float CameraOffsetY { get; set; }
		float CameraOffsetZ { get; set; }
		float ActiveZonePositionX { get; set; }
		float ActiveZonePositionY { get; set; }
		float ActiveZonePositionZ { get; set; }
		/// <summary>
		/// Rotation is stored as three floats here, while ICameraController.SetCameraRotation takes
		/// a Quaternion.
		/// </summary>
		float CameraRotationX { get;set; }
		float CameraRotationY { get;set; }
		float CameraRotationZ { get;set; }
		bool FixedVertical { get; set; }
		bool FixedHorizontal { get; set; }
		string Note { get; set; }
	}
}
