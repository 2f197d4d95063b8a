/*
 * Extends the screen controller and screen properties contracts with a panel priority, whose enum
 * values are fixed integers from None upward.
 */
namespace deVoid.UIFramework
{
    public interface IPanelController : IUIScreenController
    {
        PanelPriority Priority { get; }
    }

    public interface IPanelProperties : IScreenProperties
    {
        PanelPriority Priority { get; set; }
    }

    public enum PanelPriority
    {
        None = 0,
        Prioritary = 1,
        Tutorial = 2,
        Blocker = 3
    }
}
