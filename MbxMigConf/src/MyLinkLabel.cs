/*
 * Replaces the WinForms hand cursor shown over links with one loaded once through user32, falling
 * back to Cursors.Hand when that load throws.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MbxMigConf
{
	public class MyLinkLabel : LinkLabel
	{
		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);

		private static readonly Cursor _hand;

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Runs after base handling, which sets the hand cursor over a link; only that cursor
			// is replaced.
			if (OverrideCursor == Cursors.Hand) OverrideCursor = _hand;
		}

		public MyLinkLabel()
		{
		}

		static MyLinkLabel()
		{
			// Without user32 (Mono) the call fails, and the WinForms hand cursor stands in.
			try
			{
				var handCursorHandle = LoadCursor(IntPtr.Zero, 32649);
				_hand = new Cursor(handCursorHandle);
			}
			catch (Exception)
			{
				_hand = Cursors.Hand;
			}
		}
	}
}
