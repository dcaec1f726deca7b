namespace SolbeTro
{
    /// <summary>
    /// The route the settings panel's counter ends on.
    /// </summary>
    public class DebugPage : ContentPage
    {
    }
}
