/// Classifies reward ids by their range: 1xxxxx heroes and 5xxxxx bosses (characters), 2xxxxx equipment,
/// 3xxxxx materials and 4xxxxx currencies (game items), 70xxxx chests, 71xxxx boxes, 72xxxx-79xxxx packages
/// (chests, boxes and packages are game items too).
public static class GameItemIDHelper
{
    public static int ConvertFromString(this string id)
    {
        return int.TryParse(id?.Trim(), out var value) ? value : 0;
    }

    public static bool IsCharacterId(int id) => Group(id) == 1 || Group(id) == 5;
    public static bool IsEquipmentId(int id) => Group(id) == 2;
    public static bool IsGameItemId(int id) => Group(id) == 3 || Group(id) == 4 || Group(id) == 7;
    public static bool IsChestId(int id) => id / 10000 == 70;
    public static bool IsBoxId(int id) => id / 10000 == 71;
    public static bool IsPackageId(int id) => Group(id) == 7 && !IsChestId(id) && !IsBoxId(id);

    public static bool IsCharacterId(string id) => IsCharacterId(ConvertFromString(id));
    public static bool IsEquipmentId(string id) => IsEquipmentId(ConvertFromString(id));
    public static bool IsGameItemId(string id) => IsGameItemId(ConvertFromString(id));

    private static int Group(int id) => id >= 100000 && id <= 999999 ? id / 100000 : 0;
}
