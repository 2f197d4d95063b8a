/// Debug overrides written by the cheat panels and read by the map and camera code (null or false: no override).
public static class CheatData
{
    public static bool UseOverrideCameraConfig;
    public static int OverrideCameraConfigId;
    public static int? OverrideLevelID;
    public static int? OverrideThemeID;
    public static int MeleeCreepIDShouldSpawn;
    public static int RangedCreepIDShouldSpawn;
}
