/*
 * Fetches the in-game window from the base manager by its UINameType name and casts it.
 */
using Cysharp.Threading.Tasks;
using LanguageSystem;
using UIComponents;

public class ActionPhaseUIManager : BaseUIManager, IActionPhaseUIManager
{
    public InGameWindow GetInGameWindow()
    {
        return (InGameWindow)GetWindow(UINameType.InGameWindow.ToString());
    }
}
