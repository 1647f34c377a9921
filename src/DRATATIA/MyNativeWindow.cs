using System;
using System.Windows.Forms;

namespace DRATATIA
{
	/// <summary>
	/// Child window placed inside the preview's parent window. When the parent goes away, so does
	/// this window, and the preview program ends with it.
	/// </summary>
	public class MyNativeWindow : NativeWindow
	{
		public MyNativeWindow( IntPtr parent )
		{
			CreateParams cp = new CreateParams();
			cp.Caption = "";
			cp.Parent = parent;
			// Mono maps (shows) only the windows of its own controls, so there the child stays
			// hidden; it still goes away with its parent.
			cp.Style = WM_MESSAGE.WS_CHILD | ( Type.GetType( "Mono.Runtime" ) == null ? WM_MESSAGE.WS_VISIBLE : 0 );
			this.CreateHandle( cp );
		}

		protected override void WndProc( ref Message m )
		{
			if ( m.Msg == WM_MESSAGE.WM_DESTROY || m.Msg == WM_MESSAGE.WM_NCDESTROY ) {
				Application.Exit();
			}
			base.WndProc( ref m );
		}
	}
}
