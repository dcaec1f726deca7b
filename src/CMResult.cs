/*
 * Holds a success flag and a text message as one result object.
 */
namespace SolbeTro
{
    public class CMResult
    {
        public bool Success
        {
            get;
            set;
        }
        public string Message
        {
            get;
            set;
        }
    }
}
