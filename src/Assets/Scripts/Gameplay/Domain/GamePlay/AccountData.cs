/// The signed-in player's account as the game shows it.
public static class AccountData
{
    public static string UserName
    {
        get
        {
            var name = APIManager.Data?.VmMyInfo?.MyInfo?.Name;
            return string.IsNullOrEmpty(name) ? "Player" : name;
        }
    }
}
