/*
 * Placement data for one equipment graphic: graphic ID, attach bone, setup script name, and
 * position and rotation offsets stored as separate per-axis floats.
 */
namespace CombatSystem.Core
{
    public interface IEquipmentGraphicData : IObjectData
    {
        int ID { get; set; }
        int GraphicID { get; set; }
        string AttachBoneName { get; set; }
        string SetupScript { get; set; }
        float PositionOffsetX { get; set; }
        float PositionOffsetY { get; set; }
        float PositionOffsetZ { get; set; }
        float RotationOffsetX { get; set; }
        float RotationOffsetY { get; set; }
        float RotationOffsetZ { get; set; }
    }
}
