/*
 * Holds the settings as public fields and saves them to, or loads them from, config.xml in the
 * executable's folder with XmlSerializer. The constructor fills four ball groups of four balls
 * each from presets and sets six empty face paths, so a fresh Config has full arrays. read falls
 * back to such a fresh Config when the file is missing or can't be deserialized.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

namespace DRATATIA
{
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
		/// <summary>
		/// Both tables run parallel to UpdateInterval, 13 entries in enum order, and are indexed by
		/// (int)update_interval; the second holds the number each name gives in seconds, e.g. min2
		/// is 120.
		/// </summary>
		public static string[] UpdateIntervalName = { "３秒", "５秒", "１０秒", "２０秒", "３０秒", "１分", "２分", "３分", "５分", "１０分", "２０分", "３０分", "１時間" };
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
			// The first command-line argument is the executable's path, so the file goes in the
			// executable's folder.
			string path = Environment.GetCommandLineArgs()[0];
			return System.IO.Path.GetDirectoryName( path ) + "\\config.xml";		// exe のディレクトリ。
		}

		public void write()
		{
			try {
				XmlSerializer serializer;
				serializer = new XmlSerializer( typeof( Config ) ); 
				// FileMode.Create overwrites an existing file from the start.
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
			// Any failure, from a missing file to malformed XML, leaves config null and yields
			// defaults without telling the user.
			if ( config == null ) config = new Config();
			return config;
		}

		public int TotalGemsCount
		{
			// With the constructor's counts this gives 16.
			get { int tc = 0; for ( int i = 0; i < ball_count.Length; i++ ) tc += ball_count[i]; return tc; }
		}
	}
}
