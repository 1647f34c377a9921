// Stand-in for the Windows 7 touch form (WM_TOUCH) that TouchForm derives from, written for this
// project from its callers. Where the touch API is missing (Mono, no touch device) the form simply
// never registers for touch; the events can still be raised through WndProc or by the tests.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DRATATIA
{
	public class WMTouchForm : Form
	{
		public class WMTouchEventArgs : EventArgs
		{
			public int Id { get; set; }
			public int LocationX { get; set; }
			public int LocationY { get; set; }
			public int Time { get; set; }
			public int Flags { get; set; }
		}

		public event EventHandler<WMTouchEventArgs> Touchdown;
		public event EventHandler<WMTouchEventArgs> Touchup;
		public event EventHandler<WMTouchEventArgs> TouchMove;

		const int WM_TOUCH = 0x0240;
		const int TOUCHEVENTF_MOVE = 0x0001;
		const int TOUCHEVENTF_DOWN = 0x0002;
		const int TOUCHEVENTF_UP = 0x0004;

		[StructLayout( LayoutKind.Sequential )]
		struct TOUCHINPUT
		{
			public int x;
			public int y;
			public IntPtr hSource;
			public int dwID;
			public int dwFlags;
			public int dwMask;
			public int dwTime;
			public IntPtr dwExtraInfo;
			public int cxContact;
			public int cyContact;
		}

		[DllImport( "user32.dll" )]
		static extern bool RegisterTouchWindow( IntPtr hWnd, uint ulFlags );
		[DllImport( "user32.dll" )]
		static extern bool GetTouchInputInfo( IntPtr hTouchInput, int cInputs, [Out] TOUCHINPUT[] pInputs, int cbSize );
		[DllImport( "user32.dll" )]
		static extern void CloseTouchInputHandle( IntPtr lParam );

		protected override void OnHandleCreated( EventArgs e )
		{
			base.OnHandleCreated( e );
			try {
				RegisterTouchWindow( Handle, 0 );
			} catch ( EntryPointNotFoundException ) {
			} catch ( DllNotFoundException ) {
			}
		}

		protected override void WndProc( ref Message m )
		{
			if ( m.Msg == WM_TOUCH && DecodeTouch( m ) ) {
				m.Result = IntPtr.Zero;
				return;
			}
			base.WndProc( ref m );
		}

		bool DecodeTouch( Message m )
		{
			int count = m.WParam.ToInt32() & 0xffff;
			TOUCHINPUT[] inputs = new TOUCHINPUT[count];
			if ( !GetTouchInputInfo( m.LParam, count, inputs, Marshal.SizeOf( typeof( TOUCHINPUT ) ) ) ) return false;
			foreach ( TOUCHINPUT ti in inputs ) {
				// Touch points come in hundredths of a screen pixel.
				System.Drawing.Point p = PointToClient( new System.Drawing.Point( ti.x / 100, ti.y / 100 ) );
				WMTouchEventArgs args = new WMTouchEventArgs { Id = ti.dwID, LocationX = p.X, LocationY = p.Y, Time = ti.dwTime, Flags = ti.dwFlags };
				EventHandler<WMTouchEventArgs> handler = null;
				if ( ( ti.dwFlags & TOUCHEVENTF_DOWN ) != 0 ) handler = Touchdown;
				else if ( ( ti.dwFlags & TOUCHEVENTF_UP ) != 0 ) handler = Touchup;
				else if ( ( ti.dwFlags & TOUCHEVENTF_MOVE ) != 0 ) handler = TouchMove;
				if ( handler != null ) handler( this, args );
			}
			CloseTouchInputHandle( m.LParam );
			return true;
		}
	}
}
