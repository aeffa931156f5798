/*
 * Declares a Win32 import that reads the caret blink time from user32.
 */
using System.Runtime.InteropServices;

namespace Renlelia
{
	internal static class NativeMethods
	{
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		internal static extern int GetCaretBlinkTime();
	}
}
