// Stands in for Unity's UnitySendMessage on iOS: hands the native StoreKit bridge stand-in (stubs/ios)
// a callback that queues (object name, method, text) for delivery with SendMessage on the next frame.
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class IOSNative
	{
		delegate void UnitySendMessage(string objectName, string method, string text);

		// kept in a static field so the native side's function pointer stays valid
		static readonly UnitySendMessage sendMessage = PlayerLoop.QueueMessage;

		[DllImport("__Internal")]
		static extern void _em_SetUnitySendMessage(UnitySendMessage callback);

		public static void Attach()
		{
			_em_SetUnitySendMessage(sendMessage);
		}
	}
}
