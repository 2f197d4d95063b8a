/// <summary>
/// Empty model class; it declares no fields or members.
/// </summary>
public class MailPoolDataModel
{
}
