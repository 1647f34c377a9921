using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using Microsoft.DirectX;

namespace DRATATIA
{
	class USER32
	{
		[DllImport( "user32.dll" )]
		public static extern IntPtr GetDC( IntPtr hWnd );
		[DllImport( "user32.dll" )]
		public static extern IntPtr ReleaseDC( IntPtr hWnd, IntPtr hDc );
	}

	class GDI32
	{
		public const int SRCCOPY = 0x00CC0020; /* dest = source */
		[DllImport( "gdi32.dll" )]
		public static extern bool BitBlt( IntPtr hdcDst, int xDst, int yDst, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rasterOp );
	}

	/// <summary>
	/// Copies the pixels of one monitor from the whole desktop DC, which GetDC returns for a null
	/// window handle.
	/// </summary>
	class ScreenCapture
	{
		public static Bitmap getScreenImage( Screen screen )
		{
			Bitmap image;
			Graphics graphics;
			IntPtr hWnd;
			IntPtr hDCScreen;
			IntPtr hDCImage;

			Rectangle bounds;
			bounds = screen.Bounds;
			image = new Bitmap( bounds.Width, screen.Bounds.Height );

			graphics = Graphics.FromImage( image );
			hWnd = IntPtr.Zero;
			hDCScreen = USER32.GetDC( hWnd );
			hDCImage = graphics.GetHdc();
			// Source offset is the monitor's virtual-desktop origin, so secondary monitors at
			// negative coordinates are read correctly.
			GDI32.BitBlt( hDCImage, 0, 0, image.Width, image.Height, hDCScreen, screen.Bounds.Left, screen.Bounds.Top, GDI32.SRCCOPY );
			// The image HDC must be released before the Bitmap is used again by GDI+.
			graphics.ReleaseHdc( hDCImage );
			graphics.Dispose();
			USER32.ReleaseDC( hWnd, hDCScreen );
			return image;
		}
	}

	public static class CMath
	{
		public static Color	LerpColor( Color x, Color y, float t )
		{
			// t is clamped to 0..1, so out-of-range values give x or y. Alpha is dropped; the
			// result is always opaque.
			t = Math.Min( Math.Max( 0, t ), 1 );
			float r = x.R*(1-t) + y.R*t;
			float g = x.G*(1-t) + y.G*t;
			float b = x.B*(1-t) + y.B*t;
			return Color.FromArgb( (int)r, (int)g, (int)b );
		}
	}

	// １タッチデータ
	public class StrokePoint
	{
		public Point position;
		public int time;

		public StrokePoint( int x, int y, int time )
		{
			position = new Point( x, y );
			this.time = time;
		}
	}

	// 一点の軌跡データ
	public class Stroke : List<StrokePoint>	// ＋α
	{
		public int Id;						// タッチ終了処理を識別するため暫定的↑っす
		public int doneCount;				// 処理を完了させたストローク(ここまでは処理済みとする)

		/// <summary>
		/// Returns the point at the given time, linearly interpolated between neighbouring samples.
		/// Before the first sample it gives the first, after the last it gives the last, and null
		/// if empty.
		/// </summary>
		public StrokePoint GetStrokePoint( int time )
		{
			if ( Count == 0 ) return null;
			for ( int i = 0; i < Count; i++ ) {
				StrokePoint sp = this[i];
				if ( sp.time == time ) return sp;
				if ( sp.time > time ) {
					if ( i == 0 ) return sp;
					else {
						StrokePoint sp0 = this[i - 1];
						// e is above zero here, because sp0.time is below time and sp.time is
						// above it. Two samples with equal times never reach the division.
						int e = sp.time - sp0.time;
						// Example: samples (0,0) at t=10 and (100,0) at t=20, asked for t=15, give
						// x = (0*5 + 100*5)/10 = 50. Integer division truncates.
						int px = ((sp0.position.X * (sp.time - time)) + (sp.position.X * (time - sp0.time))) / e;
						int py = ((sp0.position.Y * (sp.time - time)) + (sp.position.Y * (time - sp0.time))) / e;
						return new StrokePoint( px, py, time );
					}
				}
			}
			return this[Count - 1];
		}
	}

	// フリック
	public class Flick
	{
		public Vector2 position;
		public Vector2 velocity;

		public Flick( Point start, Point end )
		{
			position = new Vector2( start.X, start.Y );
			velocity = new Vector2( end.X - start.X, end.Y - start.Y );
		}
	}

	public class TouchForm : WMTouchForm
	{
		public Stroke flickStroke;
		public List<Stroke> activeStrokes = new List<Stroke>();
		/// <summary>
		/// Id of the sole finger while only one touch is down; -1 once a second touch joins, so
		/// multi-finger gestures never become a flick.
		/// </summary>
		int oneTouchId = -1;

		public TouchForm()
		{
			Touchdown += new EventHandler<WMTouchEventArgs>(OnTouchDownHandler);
			Touchup += new EventHandler<WMTouchEventArgs>(OnTouchUpHandler);
			TouchMove += new EventHandler<WMTouchEventArgs>(OnTouchMoveHandler);
		}

		private void OnTouchDownHandler(object sender, WMTouchForm.WMTouchEventArgs e)
		{
			Stroke stroke = new Stroke();
			stroke.Id = e.Id;
			stroke.doneCount = 0;
			activeStrokes.Add( stroke );

			if ( activeStrokes.Count == 1 ) {
				oneTouchId = e.Id;
			} else {
				oneTouchId = -1;
			}
		}

		private void OnTouchUpHandler(object sender, WMTouchForm.WMTouchEventArgs e)
		{
			foreach ( Stroke s in activeStrokes ) {
				if ( s.Id == e.Id ) {
					// Leaving the loop right after Remove keeps the foreach from touching the
					// changed list.
					activeStrokes.Remove( s );
					if ( s.Id == oneTouchId ) {
						// Only a stroke that stayed the single touch is handed on as flickStroke
						// for the consumer to read.
						flickStroke = s;
					}
					break;
				}

			}
		}

		private void OnTouchMoveHandler(object sender, WMTouchForm.WMTouchEventArgs e)
		{
			Stroke activeStroke = null;
			foreach ( Stroke s in activeStrokes  ) {
				if ( s.Id == e.Id ) {
					activeStroke = s;
					break;
				}
			}

			// Assumes a touch-down with this Id came first; otherwise activeStroke is null here.
			activeStroke.Add( new StrokePoint(e.LocationX, e.LocationY, e.Time) );
		}
	}

	public class Config
	{
		public enum UpdateInterval {
			sec3,
			sec5,
			sec10,
			sec20,
			sec30,
			min1,
			min2,
			min3,
			min5,
			min10,
			min20,
			min30,
			hour1
		};
		public static string[] UpdateIntervalName = { "３秒", "５秒", "１０秒", "２０秒", "３０秒", "１分", "２分", "３分", "５分", "１０分", "２０分", "３０分", "１時間" };
		/// <summary>
		/// Seconds per interval, indexed by UpdateInterval; must stay in the same order and length
		/// as the enum and UpdateIntervalName.
		/// </summary>
		public static int[] UpdateIntervalFrame = { 3, 5, 10, 20, 30, 60, 120, 180, 300, 600, 1200, 1800, 3600 };
		public UpdateInterval	update_interval;

		public FloorImageMode floorImageMode = FloorImageMode.UseDesktop;

		public string floor_image = "";
		public string floor_folder = Environment.GetFolderPath( Environment.SpecialFolder.MyPictures );
		public string cube_image = "CubeMap.dds";
		public int repeat_count = 1;
		public bool shuffle = true;
		public bool antialias_enable = true;
		public bool bloom_filter_enable = true;
		public bool disp_fps = true;
		public int[] ball_count = new int[4];
		public BallInfo[] ball_info = new BallInfo[4];			// 編集不完全
		public float h_fov = 50;
		public bool desktop_camera = false;
		public float pitch = 45;
		public bool multi_display_one_view = true;				// モニタ表示数に関係なくひとつのモニタを使用する - 編集不完全

		public int bg_bright = 85;
		public int floor_bright = 75;
		public int floor_reflect = 20;
		public bool use_six_image = false;
		public string[] six_image = new string[6];
		public bool dispMouseInfo = false;

		public IColor checkColor0 = new IColor( 255, 128, 255 );
		public IColor checkColor1 = new IColor( 128, 255, 255 );

		/// <summary>
		/// Arrays are filled here for a fresh Config, and XmlSerializer builds through this
		/// constructor before it reads saved values.
		/// </summary>
		public Config()
		{
			for ( int i = 0; i < 4; i++ ) {
				ball_count[i] = 4;
				ball_info[i] = BallInfo.GetPreset( i );
			}
			for ( int i = 0; i < 6; i++ ) six_image[i] = "";
		}

		static public string get_config_name()
		{
			string path = Environment.GetCommandLineArgs()[0];
			// Settings live beside the executable, taken from argument zero rather than the
			// working directory.
			string conf = System.IO.Path.GetDirectoryName( path ) + "\\config.xml";		// exe のディレクトリ。
			return conf;
		}

		public void write()
		{
			try {
				XmlSerializer serializer;
				serializer = new XmlSerializer( typeof( Config ) ); 
				using ( FileStream fs = new FileStream( get_config_name(), FileMode.Create, FileAccess.Write ) ) {
					serializer.Serialize( fs, this );
				}
			} catch ( Exception e ) {
				// A save failure is told, so lost settings are not taken for saved.
				MessageBox.Show( "設定の保存に失敗しました。\n" + e.Message, FormMain.appTitle );
				return;
			}
		}

		static public Config read()
		{
			Config config = null;
			try {
				XmlSerializer serializer;
				serializer = new XmlSerializer( typeof( Config ) ); 
				using ( FileStream fs = new FileStream( get_config_name(), FileMode.Open, FileAccess.Read ) ) {
					config = (Config)serializer.Deserialize( fs );
				}
			} catch ( Exception ) {
			}
			// A missing, unreadable or malformed file falls back to defaults.
			if ( config == null ) config = new Config();
			return config;
		}

		public int TotalGemsCount
		{
			get { int tc = 0; for ( int i = 0; i < ball_count.Length; i++ ) tc += ball_count[i]; return tc; }
		}
	}
}
