/*
 * Exercises Scene against the stub Direct3D device, which records draw calls and keeps pixels but
 * shows nothing. Field, SetField and Call reach members by reflection and are shared with
 * OptionsTests. NewScene gives a scene with a device, a back buffer and the requested number of
 * balls; the tests then check a preview frame's draws, ball motion, contact between balls and the
 * floor edge, how the floor image is chosen and when it falls back, the grey fallback background,
 * and view culling.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace DRATATIA.Tests
{
	public class SceneTests
	{
		internal static object Field( object o, string name )
		{
			// Finds public and private instance fields alike; a name that does not exist fails
			// with a null reference.
			return o.GetType().GetField( name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public ).GetValue( o );
		}

		internal static void SetField( object o, string name, object value )
		{
			o.GetType().GetField( name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public ).SetValue( o, value );
		}

		internal static object Call( object o, string name, params object[] args )
		{
			// Looks the method up by name alone, so an overloaded name would not resolve.
			return o.GetType().GetMethod( name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public ).Invoke( o, args );
		}

		static Scene NewScene( int balls )
		{
			Scene scene = new Scene();
			scene.device = new Device( 0, DeviceType.Hardware, new Control(), CreateFlags.SoftwareVertexProcessing, new PresentParameters() );
			// Sizes are set before CreateBackBuffer, which ResetDevice follows with the ball
			// count.
			scene.clientSize = new Size( 320, 240 );
			scene.backBufferSizeFactor = new Size( 9, 8 );
			scene.CreateBackBuffer();
			scene.ResetDevice( balls );
			return scene;
		}

		static int SphereDraws( Device device )
		{
			// Counts gem draws: cube-textured triangle lists of more than 12 triangles, which
			// leaves small meshes out.
			return device.DrawCalls.Count( d => d.PrimitiveType == PrimitiveType.TriangleList && d.Texture is CubeTexture && d.PrimitiveCount > 12 );
		}

		[Fact]
		public void APreviewFrameDrawsEachGemTheFloorAndTheBackground()
		{
			using ( FormOptions form = OptionsTests.OpenOptions( new Config() ) ) {
				Call( form, "Render" );
				Scene scene = (Scene)Field( form, "scene" );
				var draws = scene.device.DrawCalls;
				// Four gems, and their mirror images under the reflecting floor.
				Assert.Equal( 8, SphereDraws( scene.device ) );
				Assert.Contains( draws, d => d.Texture == Field( scene, "floor_texture" ) && d.PrimitiveType == PrimitiveType.TriangleStrip );
				Assert.Contains( draws, d => d.Texture == Field( scene, "cube_texture" ) );
			}
		}

		[Fact]
		public void BallsMoveWithFrictionOnlyWhenSimulated()
		{
			Scene scene = NewScene( 1 );
			scene.SetBallPosition( 0, new Vector3( 0, 1000, 0 ) );
			scene.AddBallVelocity( 0, new Vector3( 100, 0, 0 ) );
			// With simulation off, Update leaves the ball where it was.
			scene.Update( 1000, false );
			Assert.Equal( 0f, scene.GetBallPosition( 0 ).X );

			scene.Update( 1000, true );
			float x = scene.GetBallPosition( 0 ).X;
			// The range allows for friction slowing the ball during the step; height stays at 1000
			// and the speed must fall from 100 to under 60.
			Assert.InRange( x, 3000, 5999 );
			Assert.Equal( 1000f, scene.GetBallPosition( 0 ).Y );
			Assert.True( scene.GetBall( 0 ).velocity.X < 60 );
		}

		[Fact]
		public void TouchingBallsPartAndTheFloorEdgeSendsABallBack()
		{
			Scene scene = NewScene( 3 );
			scene.SetBallPosition( 0, new Vector3( 0, 1000, 0 ) );
			scene.SetBallPosition( 1, new Vector3( 1500, 1000, 0 ) );
			scene.AddBallVelocity( 0, new Vector3( 50, 0, 0 ) );
			scene.SetBallPosition( 2, new Vector3( 0, 1000, 39990 ) );
			scene.AddBallVelocity( 2, new Vector3( 0, 0, 100 ) );
			// Ball 0 starts 1500 from ball 1 and runs into it; ball 2 starts near the Z edge
			// heading outwards.
			scene.Update( 500, true );

			// After contact the centres must be at least 2000 apart, less a float tolerance, with
			// most of ball 0's speed passed to ball 1.
			Assert.True( scene.GetBallPosition( 1 ).X - scene.GetBallPosition( 0 ).X >= 2000 - 0.01f );
			Assert.True( scene.GetBall( 1 ).velocity.X > 30 );
			Assert.True( scene.GetBall( 0 ).velocity.X < 10 );
			Assert.True( scene.GetBall( 2 ).velocity.Z < 0 );
			Assert.True( scene.GetBallPosition( 2 ).Z < 40200 );
		}

		static Size FloorSize( Scene scene )
		{
			SurfaceDescription d = ( (Texture)Field( scene, "floor_texture" ) ).GetLevelDescription( 0 );
			return new Size( d.Width, d.Height );
		}

		[Fact]
		public void SetFloorImagePicksItsSourceByModeAndFallsBackToTheChecker()
		{
			Scene scene = NewScene( 1 );
			scene.desktop = new Bitmap( 40, 20 );
			scene.checkColor0 = Color.Red.ToArgb();
			scene.SetFloorImage( new Config { floorImageMode = FloorImageMode.UseDesktop } );
			Assert.Equal( new Size( 40, 20 ), FloorSize( scene ) );

			string file = Path.Combine( Path.GetTempPath(), "floor_test.png" );
			new Bitmap( 30, 10 ).Save( file );
			scene.SetFloorImage( new Config { floorImageMode = FloorImageMode.ImageFile, floor_image = file } );
			// Prepared, not yet on the floor.
			Assert.Equal( new Size( 40, 20 ), FloorSize( scene ) );
			scene.ChangeFloorImage();
			Assert.Equal( new Size( 30, 10 ), FloorSize( scene ) );

			scene.SetFloorImage( new Config { floorImageMode = FloorImageMode.ImageFile, floor_image = file + ".missing" } );
			scene.ChangeFloorImage();
			Texture checker = (Texture)Field( scene, "floor_texture" );
			using ( GraphicsStream s = checker.LockRectangle( 0, LockFlags.ReadOnly ) ) {
				// Pixels are stored B, G, R, so red reads 0, 0, 255: the missing file leaves a
				// checker starting with checkColor0.
				Assert.Equal( new int[] { 0, 0, 255 }, new int[] { s.ReadByte(), s.ReadByte(), s.ReadByte() } );
			}
		}

		[Fact]
		public void UnreadableCubeImagesLeaveAGreyBackground()
		{
			Scene scene = NewScene( 1 );
			scene.LoadCubeImage( "/nonexistent/cube.dds" );
			// Both a missing cube file and a set of faces with a missing file must leave the
			// background grey, read from the first byte of the -Y face.
			scene.LoadCubeImage( new string[] { "", "", "/nonexistent.png", "", "", "" } );
			CubeTexture cube = (CubeTexture)Field( scene, "cube_texture" );
			using ( GraphicsStream s = cube.LockRectangle( CubeMapFace.NegativeY, 0, LockFlags.ReadOnly ) ) {
				Assert.Equal( 0x80, s.ReadByte() );
			}
		}

		[Fact]
		public void AGemOutsideTheViewIsNotDrawn()
		{
			Scene scene = NewScene( 3 );
			// No reflection, so only the gems themselves are drawn and counted.
			scene.floor_reflect = 0;
			Camera camera = scene.camera;
			camera.updateProjection();
			camera.view = Matrix.Invert( camera.get_matrix() );
			scene.SetBallPosition( 0, new Vector3( 0, 1000, 0 ) );
			scene.SetBallPosition( 1, new Vector3( 2000, 1000, 0 ) );
			// Far behind the camera, which looks from -Z towards the origin.
			scene.SetBallPosition( 2, new Vector3( 0, 1000, -60000 ) );
			scene.device.BeginScene();
			scene.Draw( camera, -1 );
			// The ball far behind the camera is skipped, so two of three are drawn.
			Assert.Equal( 2, SphereDraws( scene.device ) );

			// The count of 1 below relies on BeginScene starting the recorded draws afresh.
			scene.device.BeginScene();
			scene.Draw( camera, 1 );
			Assert.Equal( 1, SphereDraws( scene.device ) );
		}
	}
}
