// Stand-in for the I2 Localization asset, not the real thing: only the current language that the
// scripts read.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; } = "English";
    }
}
