namespace SolbeTro
{
    /// <summary>
    /// The lists SettingsList shows; any other mode is the language list.
    /// </summary>
    public enum SettingType
    {
        UnitType = 0,
        DateFormat = 1
    }
}
