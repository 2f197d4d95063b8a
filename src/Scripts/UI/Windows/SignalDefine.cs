/// Messages sent with the Doozy signals that open windows of the Doozy-driven screens.
public static class SignalDefine
{
    public const string SIGNAL_NAME_OPEN_PVP_WINDOW = "OpenPvpWindow";
    public const string SIGNAL_NAME_OPEN_RENTINGHERO_WINDOW = "OpenRentingHeroWindow";
}
