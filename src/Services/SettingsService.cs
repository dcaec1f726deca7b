namespace SolbeTro.Services
{
    /// <summary>
    /// The settings the app keeps beside its stored data; the PIN that guards the start is one
    /// line of text in Storage/UserPin.txt, and none is set while that file is missing.
    /// </summary>
    public class SettingsService
    {
        public static SettingsService Current { get; } = new SettingsService();

        public string UserPin
        {
            get
            {
                string lPath = Path.Combine(FileSystem.AppDataDirectory, "Storage", "UserPin.txt");
                return File.Exists(lPath) ? File.ReadAllText(lPath).Trim() : "";
            }
        }
    }
}
