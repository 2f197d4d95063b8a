/// <summary>
/// Exposes a static fingerprint lookup that always returns an empty string.
/// </summary>
public static class GetKeystore
{
    public static string GetCertificateSHA1Fingerprint()
    {
        return "";
    }
}
