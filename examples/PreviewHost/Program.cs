// Plays the host's part for the preview (/p): on Windows the screensaver control panel hands the
// program one of its windows. Mono can't parent a window of another process, so this example opens
// a small window that stays on top and runs the program's entry point in this process with
// "/p <that window's handle>". A click or a key closes the window, which ends the preview.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

static class Program
{
	[STAThread]
	static void Main()
	{
		Form host = new Form();
		host.Text = "Preview host";
		host.ClientSize = new Size( 152, 112 );
		host.StartPosition = FormStartPosition.Manual;
		host.Location = new Point( 16, 16 );
		host.TopMost = true;
		host.Click += delegate { host.Close(); };
		host.KeyDown += delegate { host.Close(); };
		host.Show();
		// Without a window manager TopMost has no effect, so the window raises itself.
		Timer keepOnTop = new Timer { Interval = 200, Enabled = true };
		keepOnTop.Tick += delegate { host.BringToFront(); };

		Assembly program = Assembly.Load( "DRATATIA" );
		program.EntryPoint.Invoke( null, new object[] { new string[] { "/p", host.Handle.ToString() } } );
	}
}
