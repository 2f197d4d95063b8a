/// <summary>
/// Plain data class holding one password string for developer mode.
/// </summary>
public class DeveloperModeConfig
{
    public string password;
}
