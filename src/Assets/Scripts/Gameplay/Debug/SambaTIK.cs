/// <summary>
/// Both static methods have empty bodies, so calls do nothing.
/// </summary>
public class SentryInstance
{
    public static void ConfigIdentity()
    {

    }

    public static void UserFeedBack(string errorContent,string email, string name, string comment)
    {

    }
}
