using System;

namespace BaseDict
{
	/// <summary>
	/// A key event of a keyboard listener.
	/// </summary>
	public class RawKeyEventArgs : EventArgs
	{
	}
}
