using deVoid.UIFramework;

/// Payload of EventID.OpenWindow: which window to open, with which properties.
public class OpenWindowEventData
{
    public UINameType windowType;
    public WindowProperties properties;
    public bool isEmptyProperties;
    public bool isPopup;

    public OpenWindowEventData()
    {
    }

    public OpenWindowEventData(UINameType windowType, WindowProperties properties = null, bool isEmptyProperties = false, bool isPopup = false)
    {
        this.windowType = windowType;
        this.properties = properties;
        this.isEmptyProperties = isEmptyProperties;
        this.isPopup = isPopup;
    }
}

/// Payload of EventID.CloseWindow.
public class CloseWindowEventData
{
    public UINameType windowType;

    public CloseWindowEventData(UINameType windowType)
    {
        this.windowType = windowType;
    }
}

/// Payload of EventID.ShowPanel.
public class ShowPanelEventData
{
    public UINameType panelType;
    public PanelProperties properties;

    public ShowPanelEventData(UINameType panelType, PanelProperties properties = null)
    {
        this.panelType = panelType;
        this.properties = properties;
    }
}

/// Payload of EventID.HidePanel.
public class HidePanelEventData
{
    public UINameType panelType;

    public HidePanelEventData(UINameType panelType)
    {
        this.panelType = panelType;
    }
}

/// Payload of EventID.PlayGame: the main menu starts a match of this mode in this scene.
public class PlayGameEventData
{
    public GameplayModes mode;
    public SceneNameType gameplayScene;

    public PlayGameEventData(GameplayModes mode, SceneNameType gameplayScene)
    {
        this.mode = mode;
        this.gameplayScene = gameplayScene;
    }
}
