/*
 * Internal contract with long and short message calls, each taking three strings.
 */
namespace SolbeTro
{
	interface IToastMessage
	{
		void LongMessage(string Title, string Message, string Args);
		void ShortMessage(string Title, string Message, string Args);
	}
}
