/*
 * Drives the options dialog FormOptions through its controls, reaching private members with
 * SceneTests' reflection helpers. OpenOptions builds and shows the dialog directly, while
 * ShowOptions runs the real FormMain.ShowOptions on a thread of its own and acts on the dialog
 * from a timer inside that thread's message loop, so a test can see what OK and Cancel leave in
 * the config file. Picture and CubeFile write image files to the temp folder for the floor and
 * background tabs. The remaining tests check the gem presets and tab drags, the count total, the
 * floor and background previews, slider labels, and mouse handling in the preview.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.DirectX;
using Xunit;
using static DRATATIA.Tests.SceneTests;

namespace DRATATIA.Tests
{
	public class OptionsTests
	{
		/// <summary>
		/// The dialog as ShowOptions prepares and shows it.
		/// </summary>
		internal static FormOptions OpenOptions( Config cfg )
		{
			FormOptions form = new FormOptions();
			// The test fails at once if either setup step reports false, before the form is shown.
			Assert.True( form.SetConfig( cfg ) );
			Assert.True( form.InitializeGraphics() );
			form.Show();
			return form;
		}

		/// <summary>
		/// A wrong field name fails with a null reference inside Field, a wrong type with an
		/// invalid cast.
		/// </summary>
		static T Get<T>( object form, string name )
		{
			return (T)Field( form, name );
		}

		/// <summary>
		/// Runs FormMain.ShowOptions on a thread of its own; once the dialog is up, act is done on it.
		/// </summary>
		static void ShowOptions( Action<FormOptions> act )
		{
			// Carries an exception from the dialog thread back to the test thread; Join below
			// makes the write visible before it is read.
			Exception failure = null;
			System.Threading.Thread thread = new System.Threading.Thread( () => {
				// A Windows Forms timer ticks on the thread running the message loop, so it fires
				// inside ShowOptions' modal loop, polling every 300 ms until the dialog is up.
				Timer timer = new Timer { Interval = 300 };
				timer.Tick += delegate {
					FormOptions form = Application.OpenForms.OfType<FormOptions>().FirstOrDefault();
					if ( form == null || !form.Visible ) return;
					// Stopped before act so act runs once, even if it pumps messages.
					timer.Stop();
					try {
						act( form );
					} catch ( Exception e ) {
						failure = e;
						// Closing the dialog on failure lets ShowOptions return and the thread
						// end; on success act closes it itself through OK or Cancel.
						form.Close();
					}
				};
				timer.Start();
				// ShowOptions is private and static, so it is found by reflection; Invoke blocks
				// until the dialog closes.
				typeof( FormMain ).GetMethod( "ShowOptions", BindingFlags.Static | BindingFlags.NonPublic ).Invoke( null, null );
				timer.Dispose();
			} );
			// Windows Forms dialogs and drag and drop need a single-threaded apartment.
			thread.SetApartmentState( System.Threading.ApartmentState.STA );
			thread.Start();
			thread.Join();
			// Rethrown here so the test runner reports the dialog thread's failure.
			if ( failure != null ) throw failure;
		}

		[Fact]
		public void OkWritesTheDialogsValuesAndCancelWritesNothing()
		{
			string name = Config.get_config_name();
			new Config { repeat_count = 5, pitch = 30 }.write();
			ShowOptions( form => {
				Assert.Equal( 5, form.trackBarRepeatCount.Value );
				// A pitch of 30 shows as 3000, so the track bar holds hundredths of a degree.
				Assert.Equal( 3000, form.trackBarPitch.Value );
				form.numericUpDownGem1Count.Value = 7;
				form.trackBarFloorBright.Value = 42;
				Get<Button>( form, "buttonOK" ).PerformClick();
			} );
			Config saved = Config.read();
			Assert.Equal( 7, saved.ball_count[0] );
			Assert.Equal( 42, saved.floor_bright );
			// The unchanged repeat count must survive OK as well as the edited values.
			Assert.Equal( 5, saved.repeat_count );

			// With the file gone, Cancel writing nothing shows as the file still being absent.
			File.Delete( name );
			ShowOptions( form => {
				form.trackBarFloorBright.Value = 10;
				Get<Button>( form, "buttonCancel" ).PerformClick();
			} );
			Assert.False( File.Exists( name ) );
		}

		[Fact]
		public void PresetsSetTheCurrentGemHoverPreviewsAndDraggingATabCopiesIt()
		{
			using ( FormOptions form = OpenOptions( new Config() ) ) {
				TabControl tabs = Get<TabControl>( form, "tabControlGems" );
				// The second tab edits gem index 1, which the scene shows as ball 1.
				tabs.SelectedIndex = 1;
				GemControl gem = Get<GemControl>( form, "gemControlGem2" );
				Scene scene = Get<Scene>( form, "scene" );
				Button red = Get<Button>( form, "buttonRed" );
				// The button's Tag holds its preset number as text.
				Color preset = BallInfo.GetPreset( int.Parse( (string)red.Tag ) ).color.GetColor();
				Color before = gem.pictureBoxMaterialColor.BackColor;

				// Hovering only previews: the scene's ball takes the preset colour while the gem
				// control keeps its own, and leaving restores both.
				Call( red, "OnMouseEnter", EventArgs.Empty );
				Assert.Equal( preset.ToArgb(), scene.GetBall( 1 ).color.ToArgb() );
				Call( red, "OnMouseLeave", EventArgs.Empty );
				Assert.Equal( before.ToArgb(), scene.GetBall( 1 ).color.ToArgb() );
				Assert.Equal( before.ToArgb(), gem.pictureBoxMaterialColor.BackColor.ToArgb() );

				red.PerformClick();
				Assert.Equal( preset.ToArgb(), gem.pictureBoxMaterialColor.BackColor.ToArgb() );

				// Aims the drop just inside tab 3; DragEventArgs carries screen coordinates, hence
				// PointToScreen, and the text "1" names the tab the drag started from.
				Rectangle target = tabs.GetTabRect( 3 );
				Point p = tabs.PointToScreen( new Point( target.X + 2, target.Y + 2 ) );
				DataObject data = new DataObject( DataFormats.Text, "1" );
				Call( form, "tabControlGems_DragDrop", tabs, new DragEventArgs( data, 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy ) );
				Assert.Equal( 3, tabs.SelectedIndex );
				Assert.Equal( preset.ToArgb(), Get<GemControl>( form, "gemControlGem4" ).pictureBoxMaterialColor.BackColor.ToArgb() );
			}
		}

		[Fact]
		public void GemCountsShowTheirTotal()
		{
			using ( FormOptions form = OpenOptions( new Config() ) ) {
				form.numericUpDownGem1Count.Value = 7;
				form.numericUpDownGem4Count.Value = 0;
				Assert.Equal( "15", Get<TextBox>( form, "textBoxTotalCount" ).Text );
			}
		}

		/// <summary>
		/// Writes a w by h PNG of one colour under the given name in the temp folder, overwriting
		/// any earlier file, and returns its path.
		/// </summary>
		internal static string Picture( string name, int w, int h, Color c )
		{
			string file = Path.Combine( Path.GetTempPath(), name );
			using ( Bitmap b = new Bitmap( w, h ) ) {
				using ( Graphics g = Graphics.FromImage( b ) ) g.Clear( c );
				b.Save( file, System.Drawing.Imaging.ImageFormat.Png );
			}
			return file;
		}

		[Fact]
		public void FloorPictureTabsShowTheDesktopAFileAndAFoldersThumbnails()
		{
			using ( FormOptions form = OpenOptions( new Config() ) ) {
				Assert.Equal( Screen.PrimaryScreen.Bounds.Size, Get<PictureBox>( form, "pictureBoxDesktop" ).Image.Size );

				TextBox file = Get<TextBox>( form, "textBoxImageFile" );
				file.Text = Picture( "floor_a.png", 400, 100, Color.Red );
				Assert.False( Get<Label>( form, "labelFloorImage" ).Visible );
				// A 400 by 100 picture must load with aspect 4, checked to one decimal place.
				Assert.Equal( 4f, Get<Image>( form, "floorImage" ).Width / (float)Get<Image>( form, "floorImage" ).Height, 1 );
				// Pointing at a file that is not there clears the loaded image.
				file.Text = file.Text + ".missing";
				Assert.Null( Get<Image>( form, "floorImage" ) );

				string folder = Path.Combine( Path.GetTempPath(), "floor_folder" );
				Directory.CreateDirectory( folder );
				// The two pictures have aspects 2 and 0.5, so the thumbnail's aspect shows which
				// one was picked.
				File.Copy( Picture( "floor_b.png", 64, 32, Color.Blue ), Path.Combine( folder, "b.png" ), true );
				File.Copy( Picture( "floor_c.png", 32, 64, Color.Lime ), Path.Combine( folder, "c.png" ), true );
				Get<TextBox>( form, "textBoxFloorFolder" ).Text = folder;
				TabControl tabs = Get<TabControl>( form, "tabControlFloorImage" );
				tabs.SelectedTab = Get<TabPage>( form, "tabPageFolder" );
				Scene scene = Get<Scene>( form, "scene" );
				// Kept to check below that the folder picture replaced this floor texture.
				object checker = Field( scene, "floor_texture" );
				DateTime end = DateTime.Now.AddSeconds( 10 );
				// The thumbnail appears only after some rendering, so Render is called every 50 ms
				// for up to 10 seconds until thumbBmp is set.
				while ( Field( form, "thumbBmp" ) == null && DateTime.Now < end ) {
					Call( form, "Render" );
					System.Threading.Thread.Sleep( 50 );
				}
				Bitmap thumb = Get<Bitmap>( form, "thumbBmp" );
				Assert.NotNull( thumb );
				Assert.NotSame( checker, Field( scene, "floor_texture" ) );
				float aspect = thumb.Width / (float)thumb.Height;
				Assert.True( Math.Abs( aspect - 2 ) < 0.1f || Math.Abs( aspect - 0.5f ) < 0.1f );
				Assert.False( Get<Label>( form, "labelFloorFolder" ).Visible );
			}
		}

		/// <summary>
		/// An uncompressed 32-bit cube-map .dds, one colour a face (+X -X +Y -Y +Z -Z).
		/// </summary>
		internal static string CubeFile( Color[] faces )
		{
			// Every call writes the same file, replacing the last one.
			string file = Path.Combine( Path.GetTempPath(), "cube_test.dds" );
			const int size = 8;
			using ( BinaryWriter w = new BinaryWriter( File.Create( file ) ) ) {
				int[] header = new int[31];
				header[0] = 124; header[1] = 0x100F; header[2] = size; header[3] = size; header[4] = size * 4;
				header[18] = 32; header[19] = 0x41; header[21] = 32;
				header[22] = 0xff0000; header[23] = 0xff00; header[24] = 0xff; header[25] = unchecked( (int)0xff000000 );
				header[26] = 0x1008; header[27] = 0xFE00;
				w.Write( 0x20534444 );
				foreach ( int h in header ) w.Write( h );
				// Faces go out in the given order, 8 by 8 pixels each; BinaryWriter stores each
				// ARGB int little-endian, so the bytes land as B, G, R, A.
				foreach ( Color c in faces ) {
					for ( int i = 0; i < size * size; i++ ) w.Write( c.ToArgb() );
				}
			}
			return file;
		}

		[Fact]
		public void BackgroundShowsACubeMapCrossAndSixFacesThatSwapByDragging()
		{
			using ( FormOptions form = OpenOptions( new Config() ) ) {
				Color[] faces = { Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Cyan, Color.Magenta };
				Get<TextBox>( form, "textBoxCubeFile" ).Text = CubeFile( faces );
				Bitmap cross = (Bitmap)Get<PictureBox>( form, "pictureBoxCubeMap" ).Image;
				Assert.NotNull( cross );
				// The cross is four cells wide and three high.
				int cell = cross.Width / 4;
				Assert.Equal( cell * 3, cross.Height );
				// Column and row of each face's cell, in the order +X -X +Y -Y +Z -Z; +X at (2, 1)
				// is sampled at the centre of the third cell in the middle row.
				Point[] at = { new Point( 2, 1 ), new Point( 0, 1 ), new Point( 1, 0 ), new Point( 1, 2 ), new Point( 1, 1 ), new Point( 3, 1 ) };
				for ( int f = 0; f < 6; f++ ) {
					Assert.Equal( faces[f].ToArgb(), cross.GetPixel( at[f].X * cell + cell / 2, at[f].Y * cell + cell / 2 ).ToArgb() );
				}

				Get<TabControl>( form, "tabControlBgImage" ).SelectedIndex = 1;
				TextBox posX = Get<TextBox>( form, "textBoxPosX" );
				TextBox negX = Get<TextBox>( form, "textBoxNegX" );
				posX.Text = Picture( "face_a.png", 16, 16, Color.Red );
				// A path that does not exist shows the face's warning label instead of a picture.
				negX.Text = "/nonexistent.png";
				Assert.NotNull( Get<PictureBox>( form, "pictureBoxPosX" ).Image );
				Assert.True( Get<Label>( form, "labelNegX" ).Visible );
				// The drag carries face index 0 as an int keyed by its type name; dropping it on
				// face 1 swaps the two paths, so -X's picture now loads.
				DataObject drag = new DataObject( typeof( int ).FullName, 0 );
				Call( form, "DropCubeImage", 1, new DragEventArgs( drag, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move ) );
				Assert.Equal( "/nonexistent.png", posX.Text );
				Assert.NotNull( Get<PictureBox>( form, "pictureBoxNegX" ).Image );
			}
		}

		[Fact]
		public void ViewSettingLabelsFollowAndTheDesktopCameraIsOnlyForEachMonitor()
		{
			using ( FormOptions form = OpenOptions( new Config() ) ) {
				form.trackBarFloorBright.Value = 42;
				// 7000 hundredths of a degree shows as 70.
				form.trackBarHFov.Value = 7000;
				Assert.Equal( "42%", Get<Label>( form, "labelFloorBright" ).Text );
				Assert.Equal( "70度", Get<Label>( form, "labelHFov" ).Text );
				CheckBox desktopCamera = Get<CheckBox>( form, "checkBoxDesktopCamera" );
				// The desktop camera can only be ticked while each monitor has its own view.
				Assert.False( desktopCamera.Enabled );
				Get<RadioButton>( form, "radioButtonMultiMonitorEach" ).Checked = true;
				Assert.True( desktopCamera.Enabled );
				Get<RadioButton>( form, "radioButtonMultiMonitorUnited" ).Checked = true;
				Assert.False( desktopCamera.Enabled );
			}
		}

		[Fact]
		public void PreviewDragsTurnAndCountAndDoubleClickPicksTheNearestGem()
		{
			using ( FormOptions form = OpenOptions( new Config() ) ) {
				Call( form, "Render" );
				Scene scene = Get<Scene>( form, "scene" );
				PictureBox preview = Get<PictureBox>( form, "pictureBoxPreview" );
				int ry = scene.camera.ry;
				int pitch = form.trackBarPitch.Value;
				// A left drag from (100, 100) to (110, 120) must both turn the camera and raise
				// the pitch slider.
				Call( form, "pictureBoxPreview_MouseDown", preview, new MouseEventArgs( MouseButtons.Left, 1, 100, 100, 0 ) );
				System.Threading.Thread.Sleep( 20 );
				Call( form, "pictureBoxPreview_MouseMove", preview, new MouseEventArgs( MouseButtons.Left, 0, 110, 120, 0 ) );
				Assert.NotEqual( ry, scene.camera.ry );
				Assert.True( form.trackBarPitch.Value > pitch );

				decimal count = form.numericUpDownGem1Count.Value;
				System.Threading.Thread.Sleep( 20 );
				// A middle-button move to (110, 100) is expected to add exactly 5 to the first
				// gem's count.
				Call( form, "pictureBoxPreview_MouseMove", preview, new MouseEventArgs( MouseButtons.Middle, 0, 110, 100, 0 ) );
				Assert.Equal( count + 5, form.numericUpDownGem1Count.Value );

				Call( form, "Render" );
				Camera view = scene.camera;
				Vector3 gem = scene.GetBallPosition( 3 );
				// Projects gem 3 to clip space; dividing by W gives -1 to 1, mapped to pixels with
				// y flipped because screen rows grow downwards, so the centre of view lands at the
				// centre of the box.
				Vector4 h = Vector4.Transform( new Vector4( gem.X, gem.Y, gem.Z, 1 ), view.view * view.projection );
				Cursor.Position = preview.PointToScreen( new Point(
					(int)( ( h.X / h.W * 0.5f + 0.5f ) * preview.Width ), (int)( ( 0.5f - h.Y / h.W * 0.5f ) * preview.Height ) ) );
				// The handler reads Cursor.Position, which is why the cursor was placed over the
				// gem.
				Call( form, "pictureBoxPreview_DoubleClick", preview, EventArgs.Empty );
				Assert.Equal( 3, Get<TabControl>( form, "tabControlGems" ).SelectedIndex );
				Vector3 before = view.position;
				Call( form, "Render" );
				// One more frame must have brought the camera closer to the chosen gem.
				Assert.True( ( view.position - gem ).Length() < ( before - gem ).Length() );
			}
		}
	}
}
