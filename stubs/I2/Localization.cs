// Stand-in for I2 Localization (I2.Loc): no language sources ship here, so a term translates to itself.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string GetTranslation(string Term) => Term;
    }
}
