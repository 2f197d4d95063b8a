/// Static front of the Toast window: shows a short message through EventID.OpenWindow.
public static class ToastNew
{
    public static void Show(string message, float duration = 1.5f)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
            new OpenWindowEventData(UINameType.Toast, new ToastProperties(message)));
    }

    public static void ShowToastComingSoon() => Show("Coming soon!");

    public static void ShowToastMaintenance() => Show("The feature is under maintenance. Please come back later!");
}
