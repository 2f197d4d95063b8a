/*
 * Scene load options: target scene type, loading screen flags, interruptibility and a settable
 * progress percent.
 */
namespace CombatSystem.Core
{
    public interface ISceneLoadParameters
    {
        SceneNameType SceneType { get; }

        bool ShowLoadingScreen { get; }

        bool AutoHideLoadingScreen { get; }

        bool CanBeInterrupted { get; }

        float Percent { get; set; }
    }


}
