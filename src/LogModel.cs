/*
 * Carries one log entry: its timestamp kept as text, message and entry type.
 */
namespace SolbeTro
{
    public class LogModel
    {
        public string LoggedAt { get; set; }
        public string Message { get; set; }

        public LogItemTypeEnum LogType { get; set; }
    }
}
