using UnityEngine;

namespace CombatSystem.Core
{
    public interface ISpawnMonsterParameter
    {
        /// <summary>
        /// Id của quái
        /// </summary>
        int MonsterID { get; }

        /// <summary>
        /// Vị trí spawn của quái
        /// </summary>
        Vector3 Position { get; }

        /// <summary>
        /// Vị trí gốc của căn phòng được chọn spawn
        /// Chỉ ống phòng (Room), tường (Wall) mới có giá trị
        /// Còn lại của các property khác đều lấy từ giá trị vị trí spawn của quái
        /// </summary>
        Vector3 OriginPos { get; }

        /// <summary>
        /// Level của quái được spawn
        /// </summary>
        uint Level { get; }

        /// <summary>
        /// Spaw monster with dungeon level
        /// </summary>
        bool UseDungeonLevel { get; }

    }
}
