/*
 * Tests the screensaver two ways: as a separate mono process driven with xdotool keys and mouse,
 * and in-process by building FormMain, rendering frames by hand and reading or setting its private
 * state through the Call, Field and SetField helpers imported from SceneTests. Start writes the
 * config, builds the form and sets up graphics. Frames then keeps each in-process test moving by
 * rendering and pumping messages. Touch raises WMTouchForm's touch events directly, so touch input
 * is simulated without a touch device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;
using static DRATATIA.Tests.SceneTests;

namespace DRATATIA.Tests
{
	public class ScreenSaverTests
	{
		static string Here( string file )
		{
			// Paths resolve beside the test assembly, so the executables and pictures must be
			// copied into the test build output.
			return Path.Combine( Path.GetDirectoryName( typeof( ScreenSaverTests ).Assembly.Location ), file );
		}

		static void Xdo( string args )
		{
			// Waits for xdotool to exit so each synthetic key or mouse action has been sent before
			// the test goes on.
			Process.Start( "xdotool", args ).WaitForExit();
		}

		static Process Mono( string exe, string args )
		{
			// The path is quoted so a directory with spaces stays one argument to mono.
			ProcessStartInfo info = new ProcessStartInfo( "mono", "\"" + Here( exe ) + "\" " + args );
			info.UseShellExecute = false;
			return Process.Start( info );
		}

		/// <summary>
		/// The screensaver as ShowScreenSaver starts it, reading cfg from config.xml.
		/// </summary>
		static FormMain Start( Config cfg )
		{
			Scene.initStarPosition();
			// The config is written for the form to read; it is deleted right after construction
			// so a later Start or process launch does not find this test's settings.
			cfg.write();
			FormMain form = new FormMain();
			File.Delete( Config.get_config_name() );
			// The form is unusable unless InitializeGraphics returns true; two frames are then
			// rendered so the scenes exist before the test looks at them.
			Assert.True( (bool)Call( form, "InitializeGraphics" ) );
			form.Show();
			Frames( form, 2 );
			return form;
		}

		static void Frames( FormMain form, int n )
		{
			// Stops early once the form is closed, so a test that ends the saver can still ask for
			// frames.
			for ( int i = 0; i < n && form.Created; i++ ) {
				Call( form, "Render" );
				Application.DoEvents();
			}
		}

		static Scene Scene0( FormMain form )
		{
			return ( (List<Scene>)Field( form, "scenes" ) )[0];
		}

		[Fact]
		public void ScreenSaverEndsWithZeroOnAKeyButNotOnCtrl()
		{
			using ( Process p = Mono( "DRATATIA.exe", "/s" ) ) {
				// Gives mono six seconds to start; ctrl alone must leave it running for two
				// seconds, then space must end it within fifteen with exit code 0.
				Thread.Sleep( 6000 );
				Xdo( "key ctrl" );
				Assert.False( p.WaitForExit( 2000 ) );
				Xdo( "key space" );
				Assert.True( p.WaitForExit( 15000 ) );
				Assert.Equal( 0, p.ExitCode );
			}
		}

		[Fact]
		public void ScreenSaverEndsWhenItLosesTheFocus()
		{
			using ( FormMain form = Start( new Config() ) ) {
				Assert.True( form.Created );
				using ( Form other = new Form() ) {
					other.Show();
					other.Activate();
					// Another form takes the focus; three frames give the saver time to notice and
					// close itself.
					Frames( form, 3 );
				}
				Assert.False( form.Created );
			}
		}

		[Fact]
		public void DeviceResetRebuildsTheSceneAndTheFramesGoOn()
		{
			using ( FormMain form = Start( new Config { ball_count = new int[] { 1, 1, 1, 1 } } ) ) {
				Scene scene = Scene0( form );
				// The ball is moved to (1, 2, 3); after the reset it sits at Y = 1000 again, so
				// the scene was rebuilt, and the count is 1+1+1+1 = 4.
				scene.SetBallPosition( 0, new Vector3( 1, 2, 3 ) );
				scene.device.Reset( scene.presentParams );
				Assert.Equal( 4, scene.GetBallCount() );
				Assert.Equal( 1000f, scene.GetBallPosition( 0 ).Y );
				Frames( form, 2 );
				Assert.True( form.Created );
				// Frames after the reset must still draw with back_frame_buffer as a texture.
				Assert.Contains( scene.device.DrawCalls, d => d.Texture == scene.back_frame_buffer );
			}
		}

		[Fact]
		public void LeftDragTurnsTheCameraAndFlingsIt()
		{
			using ( FormMain form = Start( new Config() ) ) {
				// Down on a frame with no time gone by (the first) and up before the next: no speed
				// can be measured there, and the spin stays finite.
				SetField( form, "first", true );
				Xdo( "mousemove 400 400 mousedown 1" );
				// Waits up to 100 × 10 ms = 1 s for Windows Forms to report the left button as
				// down.
				for ( int i = 0; i < 100 && Control.MouseButtons != MouseButtons.Left; i++ ) { Application.DoEvents(); Thread.Sleep( 10 ); }
				Frames( form, 1 );
				Xdo( "mouseup 1" );
				for ( int i = 0; i < 100 && Control.MouseButtons != MouseButtons.None; i++ ) { Application.DoEvents(); Thread.Sleep( 10 ); }
				Frames( form, 1 );
				Assert.InRange( (float)Field( form, "rotate_speed" ), 0f, 20f );

				Camera camera = Scene0( form ).camera;
				int ry = camera.ry, rx = camera.rx;
				Xdo( "mousemove 400 400 mousedown 1" );
				Frames( form, 3 );
				// 25 px a frame, frame after frame, as a steady drag; the release is taken in
				// before the next frame, so the fling follows the last four frames alone.
				for ( int i = 1; i <= 4; i++ ) {
					// Each frame moves the cursor 25 px right and 5 px down, so four frames give
					// 100 px right and 20 px down.
					Cursor.Position = new Point( 400 + 25 * i, 400 + 5 * i );
					Frames( form, 1 );
				}
				Xdo( "mouseup 1" );
				Application.DoEvents();
				Frames( form, 1 );
				// The 100 px of horizontal drag must turn ry by at least 100 × 10 × 65536, and the
				// downward drag must raise rx.
				Assert.True( camera.ry - ry >= 100 * 10 * 65536 );
				Assert.True( camera.rx > rx );
				// 100 px over four frames of 1/60 s: about 7, finite.
				Assert.InRange( (float)Field( form, "rotate_speed" ), 2f, 20f );
			}
		}

		static void Click( FormMain form, int x, int y )
		{
			// Two frames between move, down and up let the saver handle each step apart.
			Xdo( "mousemove " + x + " " + y );
			Frames( form, 2 );
			Xdo( "mousedown 1" );
			Frames( form, 2 );
			Xdo( "mouseup 1" );
			Frames( form, 2 );
		}

		[Fact]
		public void ClicksOnTheOverlaysToggleRotationAndFpsAndQuitEnds()
		{
			using ( FormMain form = Start( new Config() ) ) {
				Rectangle screen = Screen.PrimaryScreen.Bounds;
				// The overlays sit 40 px in from a side and 20 px from the top or bottom: top
				// right toggles rotation, top left toggles the fps display, bottom right quits.
				Click( form, screen.Right - 40, screen.Top + 20 );
				Assert.False( (bool)Field( form, "isAutoRotate" ) );
				Click( form, screen.Left + 40, screen.Top + 20 );
				Assert.False( ( (Config)Field( form, "cfg" ) ).disp_fps );
				Click( form, screen.Right - 40, screen.Bottom - 20 );
				Assert.False( form.Created );
			}
			// The button went up after the screensaver had gone: let a window of this process see
			// it go up, as the next tests start here too.
			using ( Form after = new Form { StartPosition = FormStartPosition.Manual, Bounds = Screen.PrimaryScreen.Bounds } ) {
				after.Show();
				for ( int i = 0; i < 10; i++ ) {
					Application.DoEvents();
					Thread.Sleep( 20 );
					// On the fifth pass a click lands on this full-screen form, so the button's
					// down and up are both seen here.
					if ( i == 4 ) Xdo( "mousemove 300 300 click 1" );
				}
			}
		}

		[Fact]
		public void SevenGemsOfOneKindAreDragonBalls()
		{
			// Seven balls, all of the third kind, make dragon balls.
			using ( FormMain form = Start( new Config { ball_count = new int[] { 0, 0, 7, 0 } } ) ) {
				Assert.True( Scene.isDragonBall );
				Scene scene = Scene0( form );
				Assert.Equal( 7, scene.GetBallCount() );
				// Stars: ten triangles each, (i % 7) + 1 in ball i, drawn without a texture.
				Assert.Contains( scene.device.DrawCalls, d => d.Texture == null && d.PrimitiveCount == 70 );
			}
			// Seven of one kind plus one of another kind do not.
			using ( FormMain form = Start( new Config { ball_count = new int[] { 7, 0, 0, 1 } } ) ) {
				Assert.False( Scene.isDragonBall );
			}
		}

		[Fact]
		public void FolderModePutsTheNextPictureOnTheFloorAfterTheInterval()
		{
			string folder = Path.Combine( Path.GetTempPath(), "saver_folder" );
			Directory.CreateDirectory( folder );
			// A 48 × 24 picture is the only file in the folder; overwrite is set so reruns
			// succeed.
			File.Copy( OptionsTests.Picture( "saver_a.png", 48, 24, Color.Blue ), Path.Combine( folder, "a.png" ), true );
			Config cfg = new Config { floorImageMode = FloorImageMode.FolderImages, floor_folder = folder };
			using ( FormMain form = Start( cfg ) ) {
				Scene scene = Scene0( form );
				// The floor texture before any folder picture is loaded.
				object checker = Field( scene, "floor_texture" );
				// After the opening fade, with the interval (3 s) gone by.
				SetField( form, "opening_fade", 1f );
				Frames( form, 5 );
				Assert.Same( checker, Field( scene, "floor_texture" ) );
				// Dating the last image 4000 ms back puts it past the 3 s interval.
				SetField( form, "last_image_tick", (uint)Environment.TickCount - 4000 );
				// Allows up to ten seconds of frames for the new picture to load.
				DateTime end = DateTime.Now.AddSeconds( 10 );
				while ( Field( scene, "floor_texture" ) == checker && DateTime.Now < end ) Frames( form, 1 );
				Texture floor = (Texture)Field( scene, "floor_texture" );
				// A width of 48 shows the folder picture, not the original floor, is in use.
				Assert.Equal( 48, floor.GetLevelDescription( 0 ).Width );
			}
		}

		static void Touch( TouchForm form, string evt, int id, int x, int y, int time )
		{
			// Reads the non-public delegate field named evt and invokes it; a field with no
			// subscriber is null and the call throws.
			var handler = (EventHandler<WMTouchForm.WMTouchEventArgs>)typeof( WMTouchForm ).GetField( evt,
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).GetValue( form );
			handler( form, new WMTouchForm.WMTouchEventArgs { Id = id, LocationX = x, LocationY = y, Time = time } );
		}

		[Fact]
		public void TouchTurnsTheCameraAFlickPushesAGemAndATapHitsAButton()
		{
			using ( FormMain form = Start( new Config() ) ) {
				TouchForm touch = ( (List<TouchForm>)Field( form, "forms" ) )[0];
				Scene scene = Scene0( form );
				Camera camera = scene.camera;

				// Two fingers land, move to x = 300 and 400, then both move 40 px right within 50
				// ms, which must turn ry by at least 40 × 10 × 65536.
				Touch( touch, "Touchdown", 1, 0, 0, 0 );
				Touch( touch, "Touchdown", 2, 0, 0, 0 );
				Touch( touch, "TouchMove", 1, 300, 300, 0 );
				Touch( touch, "TouchMove", 2, 400, 300, 0 );
				Frames( form, 1 );
				int ry = camera.ry;
				Touch( touch, "TouchMove", 1, 340, 300, 50 );
				Touch( touch, "TouchMove", 2, 440, 300, 50 );
				Frames( form, 1 );
				Assert.True( camera.ry - ry >= 40 * 10 * 65536, "two-finger drag" );
				Touch( touch, "Touchup", 1, 340, 300, 100 );
				Touch( touch, "Touchup", 2, 440, 300, 100 );

				// A flick through the gem nearest the middle of the screen, the drag's spin stopped.
				SetField( form, "rotate_speed", 0f );
				// Picks the gem in front of the near plane whose screen position is closest to the
				// centre by |dx| + |dy|.
				int gem = 0;
				PointF at = PointF.Empty;
				float best = float.MaxValue;
				for ( int i = 0; i < scene.GetBallCount(); i++ ) {
					Vector4 h = Vector3.Transform( scene.GetBallPosition( i ), camera.view * camera.projection );
					// Projected x and y run from −1 to 1; they map to 0..Width and to Height..0,
					// so x = 0 lands at Width / 2.
					PointF p = new PointF( ( h.X / h.W + 1 ) * 0.5f * touch.Width, ( 1 - h.Y / h.W ) * 0.5f * touch.Height );
					float d = Math.Abs( p.X - touch.Width / 2 ) + Math.Abs( p.Y - touch.Height / 2 );
					if ( h.Z > camera.nearZ && d < best ) { best = d; gem = i; at = p; }
				}
				Touch( touch, "Touchdown", 3, 0, 0, 0 );
				// The finger crosses the gem from 200 px left to 200 px right in 100 ms, which
				// must give the gem a velocity.
				Touch( touch, "TouchMove", 3, (int)at.X - 200, (int)at.Y, 1000 );
				Touch( touch, "TouchMove", 3, (int)at.X + 200, (int)at.Y, 1100 );
				Touch( touch, "Touchup", 3, 0, 0, 1100 );
				Frames( form, 1 );
				Assert.True( scene.GetBall( gem ).velocity.Length() > 0, "flick" );

				Rectangle screen = Screen.PrimaryScreen.Bounds;
				Touch( touch, "Touchdown", 4, 0, 0, 0 );
				// A touch ending on the top-right overlay must toggle rotation just as a mouse
				// click does.
				Touch( touch, "TouchMove", 4, screen.Right - 40, screen.Top + 20, 2000 );
				Touch( touch, "Touchup", 4, 0, 0, 2000 );
				Frames( form, 1 );
				Assert.False( (bool)Field( form, "isAutoRotate" ) );
			}
		}

		[Fact]
		public void PreviewDrawsIntoTheHostWindowAndEndsWhenItCloses()
		{
			using ( Process p = Mono( "PreviewHost.exe", "" ) ) {
				// Gives the host six seconds to start and draw the preview.
				Thread.Sleep( 6000 );
				using ( Bitmap screen = ScreenCapture.getScreenImage( Screen.PrimaryScreen ) ) {
					// The host's client area (16,16)-(168,128) shows the (blank, white) preview picture.
					Assert.Equal( Color.White.ToArgb(), screen.GetPixel( 92, 72 ).ToArgb() );
				}
				// Clicks inside the host's client area; the host must then exit within ten seconds
				// with code 0.
				Xdo( "mousemove 60 60 click 1" );
				Assert.True( p.WaitForExit( 10000 ) );
				Assert.Equal( 0, p.ExitCode );
			}
		}
	}
}
