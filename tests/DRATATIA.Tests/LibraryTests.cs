/*
 * Tests library parts that need no window: the string cipher's round trip, Config written and read
 * back field by field, and Config.read's fallback to defaults when its file is missing or broken.
 * The Config tests, like the options tests, share the one file named by Config.get_config_name and
 * delete it when done, so the assembly-wide setting turns off parallel test runs to keep them from
 * racing on that file.
 */
using System.IO;
using DRATATIA;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace DRATATIA.Tests
{
	public class LibraryTests
	{
		[Fact]
		public void EncryptThenDecryptWithTheSameKeyGivesTheTextBack()
		{
			string secret = EncryptFile.Encrypt.EncryptString( "宝石 gems 123", "a key longer than eight bytes" );
			// The cipher text must differ from the input, so a cipher that handed back its input
			// would fail here even though decryption round-trips.
			Assert.NotEqual( "宝石 gems 123", secret );
			Assert.Equal( "宝石 gems 123", EncryptFile.Encrypt.DecryptString( secret, "a key longer than eight bytes" ) );
		}

		[Fact]
		public void ConfigWrittenThenReadKeepsEveryValue()
		{
			Config cfg = new Config();
			cfg.update_interval = Config.UpdateInterval.min5;
			cfg.floorImageMode = FloorImageMode.FolderImages;
			cfg.floor_image = "/tmp/floor.png";
			cfg.floor_folder = "/tmp/pictures";
			cfg.cube_image = "/tmp/cube.dds";
			cfg.repeat_count = 3;
			cfg.shuffle = false;
			cfg.antialias_enable = false;
			cfg.bloom_filter_enable = false;
			cfg.disp_fps = false;
			cfg.ball_count = new int[] { 1, 2, 3, 7 };
			cfg.ball_info[2] = BallInfo.GetPreset( 12 );
			cfg.h_fov = 70;
			cfg.desktop_camera = true;
			cfg.pitch = 30;
			cfg.multi_display_one_view = false;
			cfg.bg_bright = 11;
			cfg.floor_bright = 22;
			cfg.floor_reflect = 33;
			cfg.use_six_image = true;
			cfg.six_image[4] = "/tmp/front.png";
			cfg.dispMouseInfo = true;
			cfg.checkColor0 = IColor.FromRgb( 0x123456 );
			// write and read use the same file, so read sees exactly what write just stored.
			cfg.write();
			try {
				Config back = Config.read();
				// Walking the public fields by reflection means a field later added to Config is
				// compared too without touching this test; static fields are skipped because they
				// are not per instance.
				foreach ( var field in typeof( Config ).GetFields() ) {
					if ( field.IsStatic ) continue;
					object a = field.GetValue( cfg ), b = field.GetValue( back );
					if ( a is BallInfo[] ) {
						// BallInfo entries are compared through Describe's text, one for each of
						// the first four gems.
						for ( int i = 0; i < 4; i++ ) Assert.Equal( Describe( ( (BallInfo[])a )[i] ), Describe( ( (BallInfo[])b )[i] ) );
					} else if ( a is System.Collections.IEnumerable && !( a is string ) ) {
						// Arrays and other sequences compare element by element; strings are left
						// out here because they are sequences too but compare as whole values
						// below.
						Assert.Equal( (System.Collections.IEnumerable)a, (System.Collections.IEnumerable)b );
					} else {
						Assert.Equal( a, b );
					}
				}
			} finally {
				// Deleted in finally so a failed assertion still leaves no config file for the
				// next test.
				File.Delete( Config.get_config_name() );
			}
		}

		/// <summary>
		/// Puts colour and specular as integers and the scalar material values into one
		/// comma-separated string, so two gems with equal values give equal text.
		/// </summary>
		static string Describe( BallInfo b )
		{
			return string.Join( ",", b.color.GetInteger(), b.diffuse, b.specular.GetInteger(), b.specular_power, b.reflect, b.refract, b.refract_index );
		}

		[Fact]
		public void MissingOrBrokenConfigGivesDefaults()
		{
			string name = Config.get_config_name();
			// Removing the file first makes read face a missing file.
			File.Delete( name );
			Config missing = Config.read();
			Assert.Equal( FloorImageMode.UseDesktop, missing.floorImageMode );
			Assert.Equal( 16, missing.TotalGemsCount );

			// Truncated XML with a non-number value must not throw; read falls back to the
			// defaults for every field checked.
			File.WriteAllText( name, "<Config><repeat_count>not a number" );
			try {
				Config broken = Config.read();
				Assert.Equal( 1, broken.repeat_count );
				Assert.Equal( "CubeMap.dds", broken.cube_image );
			} finally {
				File.Delete( name );
			}
		}
	}
}
