// Classes that windows import with `using static` but take no member from.
namespace CombatSystem.Databases
{
    public static class MusicDatabase { }
    public static class SoundDatabase { }
    public static class SceneManagerDatabase { }
}

public static class SoundDefine { }

namespace Root
{
    public static class UIRootPetopia { }
}
