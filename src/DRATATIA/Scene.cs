/*
 * Holds one device's gem scene and renders it with fixed-function Direct3D. ResetDevice creates
 * the balls and the render targets, Update advances the physics in fixed 1/60 s steps, and the
 * floor and cube pictures are staged through SetFloorImage, ChangeFloorImage and LoadCubeImage.
 * Draw reads textures filled by other passes: balls sample env_texture from DrawCubeMap, and the
 * floor is multiplied by shadow_texture from DrawShadow, so those run first for current
 * reflections and shadows. Draw methods leave the device states as they set them, so what carries
 * over depends on the order of calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace DRATATIA
{
	/// <summary>
	/// Everything one Direct3D device shows: the gems and their physics, the floor with its
	/// shadows, the background cube and the overlays. FormMain keeps one per adapter, FormOptions
	/// one for the preview.
	/// </summary>
	public class Scene
	{
		/// <summary>
		/// Position and velocity are in world units, velocity per 1/60 s step; the material fields
		/// feed DrawBall's lighting and cube-map blending.
		/// </summary>
		public class Ball
		{
			public Vector3 position;
			public Vector3 velocity;
			public float radius = BALL_RADIUS;
			public Color color = Color.White;
			public float diffuse = 1;
			public Color specular = Color.Black;
			public float specular_power = 1;
			public float reflect;
			public float refract;
			public float refract_index = 1;

			public Ball Clone()
			{
				// Vector3 and Color are structs, so the shallow copy shares nothing with the
				// source ball.
				return (Ball)MemberwiseClone();
			}
		}

		const float BALL_RADIUS = 1000;
		// The floor's edge, measured from the origin; balls bounce back from it.
		const float FLOOR_EDGE = 40000;
		/// <summary>
		/// Subtracted from vertical velocity each step before moving, so a ball falling from rest
		/// moves 2, 4, 6 units in its first steps.
		/// </summary>
		const float GRAVITY = 2;
		/// <summary>
		/// Horizontal velocity factor per step while touching the floor; after 60 grounded steps
		/// about 55% of the speed remains.
		/// </summary>
		const float FRICTION = 0.99f;
		/// <summary>
		/// Pixel sizes of the shadow map, the environment cube's faces, loaded or grey cube faces,
		/// the checker texture and one glyph cell at scale 1.
		/// </summary>
		const int SHADOW_SIZE = 512;
		const int ENV_SIZE = 128;
		const int CUBE_FACE_SIZE = 256;
		const int CHECK_SIZE = 256;
		const int GLYPH_CELL = 64;
		const float BG_SIZE = 100000;

		public Device device;
		public PresentParameters presentParams;
		public Size clientSize;
		/// <summary>
		/// Exponents, not pixels: CreateBackBuffer uses 1 &lt;&lt; Width by 1 &lt;&lt; Height, so
		/// 10 by 9 gives 1024 by 512.
		/// </summary>
		public Size backBufferSizeFactor;
		public int screenIndex;
		public int DeviceId;
		public Bitmap desktop;
		public Camera camera = new Camera();
		public Filter filter;
		public Texture back_frame_buffer;
		public Surface back_depth_surface;
		/// <summary>
		/// ARGB integers for the two kinds of square in the checker floor.
		/// </summary>
		public int checkColor0;
		public int checkColor1;
		public int repeat_count = 1;
		/// <summary>
		/// Brightness and floor opacity factors; drawing clamps each to 0..1.
		/// </summary>
		public float bg_bright = 1;
		public float floor_bright = 1;
		public float floor_reflect;
		/// <summary>
		/// True only while DrawBalls draws the mirror images beneath the floor.
		/// </summary>
		public bool cull_flip;
		public bool isDrawBG = true;
		/// <summary>
		/// Static, so stars are switched on or off for every scene at once.
		/// </summary>
		public static bool isDragonBall;

		// Star layouts inside a unit ball, indexed by the number of stars (1..7).
		static Vector3[][] starPosition;

		/// <summary>
		/// Replaced wholesale by ResetDevice; indices passed to the ball accessors must be below
		/// its length.
		/// </summary>
		Ball[] balls = new Ball[0];
		int tick_acc;

		Texture floor_texture;
		Size floor_size = new Size( 1, 1 );
		/// <summary>
		/// Picture being faded out; fade_count counts down from fade_total once per Draw.
		/// </summary>
		Texture old_floor_texture;
		int fade_count;
		int fade_total;
		/// <summary>
		/// Picture prepared by SetFloorImage and put on by ChangeFloorImage; its size sets the
		/// floor's aspect ratio.
		/// </summary>
		Texture next_floor_texture;
		Size next_floor_size;

		CubeTexture cube_texture;
		CubeTexture env_texture;
		Surface env_depth_surface;
		Texture shadow_texture;
		Texture font_texture;
		CustomVertex.PositionNormal[] sphere;
		CustomVertex.PositionNormal[] background;

		public static void initStarPosition()
		{
			// Shared by all scenes and built once; index 0 stays null because no ball carries zero
			// stars.
			if ( starPosition != null ) return;
			starPosition = new Vector3[8][];
			for ( int n = 1; n <= 7; n++ ) {
				starPosition[n] = new Vector3[n];
				for ( int k = 0; k < n; k++ ) {
					// One star sits in the middle; more stars stand on a ring around it.
					double a = 2 * Math.PI * k / n;
					// Ring radius 0.4 of the unit ball; with n 4 the stars stand at (0,0.4),
					// (0.4,0), (0,-0.4) and (-0.4,0), starting at the top.
					float r = n == 1 ? 0 : 0.4f;
					starPosition[n][k] = new Vector3( (float)Math.Sin( a ) * r, (float)Math.Cos( a ) * r, 0 );
				}
			}
		}

		public void CreateBackBuffer()
		{
			// The previous pair is released first, so repeated calls replace the targets rather
			// than add to them.
			if ( back_frame_buffer != null ) back_frame_buffer.Dispose();
			if ( back_depth_surface != null ) back_depth_surface.Dispose();
			int w = 1 << backBufferSizeFactor.Width;
			int h = 1 << backBufferSizeFactor.Height;
			// A render-target texture and a D16 depth surface of the same size; the filter is
			// recreated along with them.
			back_frame_buffer = new Texture( device, w, h, 1, Usage.RenderTarget, Format.X8R8G8B8, Pool.Default );
			back_depth_surface = device.CreateDepthStencilSurface( w, h, DepthFormat.D16, MultiSampleType.None, 0, true );
			filter = new Filter();
		}

		public void ResetDevice( int count )
		{
			// Every ball starts at the origin with zero velocity and the white default material;
			// SetBallPosition and SetBall place and colour them afterwards.
			balls = new Ball[count];
			for ( int i = 0; i < count; i++ ) balls[i] = new Ball();

			// The vertex arrays are in ordinary memory and are built once; the render targets
			// below are in Pool.Default, which must be recreated after a device reset, so each
			// call remakes them.
			if ( sphere == null ) sphere = CreateSphere( 16, 32 );
			if ( background == null ) background = CreateBackground();

			if ( shadow_texture != null ) shadow_texture.Dispose();
			shadow_texture = new Texture( device, SHADOW_SIZE, SHADOW_SIZE, 1, Usage.RenderTarget, Format.X8R8G8B8, Pool.Default );
			if ( env_texture != null ) env_texture.Dispose();
			env_texture = new CubeTexture( device, ENV_SIZE, 1, Usage.RenderTarget, Format.X8R8G8B8, Pool.Default );
			if ( env_depth_surface != null ) env_depth_surface.Dispose();
			env_depth_surface = device.CreateDepthStencilSurface( ENV_SIZE, ENV_SIZE, DepthFormat.D16, MultiSampleType.None, 0, true );
			// The font texture is in Pool.Managed, which survives resets, so it is loaded from the
			// embedded resource only once.
			if ( font_texture == null ) {
				using ( Bitmap bmp = new Bitmap( Assembly.GetExecutingAssembly().GetManifestResourceStream( "DRATATIA.Content.font.png" ) ) ) {
					font_texture = new Texture( device, bmp, Usage.None, Pool.Managed );
				}
			}
		}

		/// <summary>
		/// Builds a unit sphere as a plain triangle list of stacks by slices quads, two triangles
		/// each, so 16 by 32 gives 3072 vertices; each point on a unit sphere is also its normal.
		/// </summary>
		static CustomVertex.PositionNormal[] CreateSphere( int stacks, int slices )
		{
			List<CustomVertex.PositionNormal> v = new List<CustomVertex.PositionNormal>();
			for ( int i = 0; i < stacks; i++ ) {
				for ( int j = 0; j < slices; j++ ) {
					Vector3 p00 = SpherePoint( i, j, stacks, slices );
					Vector3 p01 = SpherePoint( i, j + 1, stacks, slices );
					Vector3 p10 = SpherePoint( i + 1, j, stacks, slices );
					Vector3 p11 = SpherePoint( i + 1, j + 1, stacks, slices );
					// Each quad is split into p00-p01-p10 and p10-p01-p11; at the poles some
					// corners coincide and those triangles have no area.
					foreach ( Vector3 p in new Vector3[] { p00, p01, p10, p10, p01, p11 } ) {
						v.Add( new CustomVertex.PositionNormal( p, p ) );
					}
				}
			}
			return v.ToArray();
		}

		static Vector3 SpherePoint( int stack, int slice, int stacks, int slices )
		{
			// t runs from the top pole (stack 0, y 1) to the bottom (stack == stacks, y -1); p
			// goes once round, so slice == slices meets slice 0.
			double t = Math.PI * stack / stacks;
			double p = 2 * Math.PI * slice / slices;
			return new Vector3( (float)( Math.Sin( t ) * Math.Cos( p ) ), (float)Math.Cos( t ), (float)( Math.Sin( t ) * Math.Sin( p ) ) );
		}

		/// <summary>
		/// A box seen from inside; each vertex's normal is its direction, which picks the cube
		/// map texel.
		/// </summary>
		static CustomVertex.PositionNormal[] CreateBackground()
		{
			List<CustomVertex.PositionNormal> v = new List<CustomVertex.PositionNormal>();
			Vector3[] axis = { new Vector3( 1, 0, 0 ), new Vector3( 0, 1, 0 ), new Vector3( 0, 0, 1 ) };
			// Three axes times two signs give six faces of six vertices, 36 in all, each corner at
			// distance BG_SIZE * sqrt(3) from the centre.
			for ( int a = 0; a < 3; a++ ) {
				for ( int s = -1; s <= 1; s += 2 ) {
					Vector3 n = axis[a] * s;
					Vector3 u = axis[( a + 1 ) % 3];
					Vector3 w = axis[( a + 2 ) % 3];
					Vector3[] c = { n - u - w, n + u - w, n - u + w, n - u + w, n + u - w, n + u + w };
					foreach ( Vector3 p in c ) v.Add( new CustomVertex.PositionNormal( p * BG_SIZE, p ) );
				}
			}
			return v.ToArray();
		}

		public int GetBallCount()
		{
			return balls.Length;
		}

		public void SetBall( int i, Color color, float diffuse, Color specular, float specular_power, float reflect, float refract, float refract_index )
		{
			Ball b = balls[i];
			b.color = color;
			b.diffuse = diffuse;
			b.specular = specular;
			b.specular_power = specular_power;
			b.reflect = reflect;
			b.refract = refract;
			b.refract_index = refract_index;
		}

		public void SetBallPosition( int i, Vector3 pos )
		{
			balls[i].position = pos;
		}

		public Vector3 GetBallPosition( int i )
		{
			return balls[i].position;
		}

		public float GetBallRadius( int i )
		{
			return balls[i].radius;
		}

		public void AddBallVelocity( int i, Vector3 v )
		{
			balls[i].velocity += v;
		}

		public Ball GetBall( int i )
		{
			return balls[i];
		}

		public void CopyBall( int i, Ball ball )
		{
			balls[i] = ball.Clone();
		}

		/// <summary>
		/// Velocities are world units per 1/60 s; the leftover time is kept for the next call.
		/// </summary>
		public void Update( int d_tick, bool simulate )
		{
			// With simulate false the balls freeze and no time is banked.
			if ( !simulate ) return;
			// 1000 accumulated units make one step: d_tick 25 adds 1500, giving one step with 500
			// left over; a second 25 brings it to 2000, giving two steps and nothing left.
			tick_acc += d_tick * 60;
			int steps = tick_acc / 1000;
			tick_acc %= 1000;
			for ( int s = 0; s < steps; s++ ) Step();
		}

		void Step()
		{
			foreach ( Ball b in balls ) {
				b.velocity.Y -= GRAVITY;
				b.position += b.velocity;
				// A ball at or below floor height is set to rest on it, loses its downward speed
				// with no bounce, and has FRICTION applied to its horizontal speed.
				if ( b.position.Y <= b.radius ) {
					b.position.Y = b.radius;
					if ( b.velocity.Y < 0 ) b.velocity.Y = 0;
					b.velocity.X *= FRICTION;
					b.velocity.Z *= FRICTION;
				}
				// The rim is a circle of radius FLOOR_EDGE in the XZ plane. Only outward speed is
				// mirrored, so a ball already heading back in is not turned again.
				Vector3 flat = new Vector3( b.position.X, 0, b.position.Z );
				if ( flat.Length() > FLOOR_EDGE ) {
					Vector3 n = Vector3.Normalize( flat );
					float out_speed = Vector3.Dot( b.velocity, n );
					if ( out_speed > 0 ) b.velocity -= n * ( 2 * out_speed );
				}
			}
			for ( int i = 0; i < balls.Length; i++ ) {
				for ( int j = i + 1; j < balls.Length; j++ ) {
					Ball a = balls[i];
					Ball b = balls[j];
					Vector3 d = b.position - a.position;
					float dist = d.Length();
					// Pairs that don't touch are skipped, and so are exactly coincident centres,
					// which have no direction to push along and would divide by zero.
					if ( dist >= a.radius + b.radius || dist == 0 ) continue;
					Vector3 n = d * ( 1 / dist );
					// Each ball moves back half the overlap: radii 1000 and distance 1500 give an
					// overlap of 500, so each shifts 250 along n.
					float overlap = a.radius + b.radius - dist;
					a.position -= n * ( overlap / 2 );
					b.position += n * ( overlap / 2 );
					// Equal masses: the speeds along the line between the centres are exchanged.
					float approach = Vector3.Dot( b.velocity - a.velocity, n );
					// A negative approach means the balls are closing; a at +10 and b at -10 along
					// n give -20, and they leave with -10 and +10.
					if ( approach < 0 ) {
						a.velocity += n * approach;
						b.velocity -= n * approach;
					}
				}
			}
		}

		public void SetFloorImage( Config cfg )
		{
			Texture tex = null;
			Size size = new Size( 1, 1 );
			// Uses the desktop capture or the chosen image file; a missing desktop, a file that
			// fails to load, or a mode with no case falls through to the checker texture with size
			// 1 by 1, an aspect of 1.
			switch ( cfg.floorImageMode ) {
			case FloorImageMode.UseDesktop:
				if ( desktop != null ) {
					tex = new Texture( device, desktop, Usage.None, Pool.Managed );
					size = desktop.Size;
				}
				break;
			case FloorImageMode.ImageFile:
				try {
					// The file's own size, not the texture's, sets the floor's aspect ratio.
					ImageInformation ii = TextureLoader.ImageInformationFromFile( cfg.floor_image );
					tex = TextureLoader.FromFile( device, cfg.floor_image );
					size = new Size( ii.Width, ii.Height );
				} catch ( Exception ) {
					tex = null;
				}
				break;
			}
			if ( tex == null ) {
				tex = CreateCheckTexture();
				size = new Size( 1, 1 );
			}
			// A picture that was staged but never put on is released when a newer one replaces it.
			if ( next_floor_texture != null ) next_floor_texture.Dispose();
			next_floor_texture = tex;
			next_floor_size = size;
			// The very first floor goes on at once; later ones wait for ChangeFloorImage.
			if ( floor_texture == null ) ChangeFloorImage();
		}

		Texture CreateCheckTexture()
		{
			// 8 by 8 squares of 32 px; squares where x + y is even take checkColor0.
			int cell = CHECK_SIZE / 8;
			using ( Bitmap bmp = new Bitmap( CHECK_SIZE, CHECK_SIZE ) ) {
				using ( Graphics g = Graphics.FromImage( bmp ) )
				using ( Brush b0 = new SolidBrush( Color.FromArgb( checkColor0 ) ) )
				using ( Brush b1 = new SolidBrush( Color.FromArgb( checkColor1 ) ) ) {
					for ( int y = 0; y < 8; y++ ) {
						for ( int x = 0; x < 8; x++ ) {
							g.FillRectangle( ( ( x + y ) & 1 ) == 0 ? b0 : b1, x * cell, y * cell, cell, cell );
						}
					}
				}
				return new Texture( device, bmp, Usage.None, Pool.Managed );
			}
		}

		public void ChangeFloorImage()
		{
			if ( next_floor_texture == null ) return;
			Texture tex = next_floor_texture;
			next_floor_texture = null;
			// The first floor gets no fade; later ones cross-fade over 60 Draw calls.
			SetFloorTexture( tex, next_floor_size, floor_texture == null ? 0 : 60 );
		}

		public void SetFloorTexture( Texture tex, Size size, int fade )
		{
			// old_floor_texture is released only when it is neither the incoming texture nor the
			// current one, so a texture passed in again isn't disposed while still in use.
			if ( old_floor_texture != null && old_floor_texture != tex && old_floor_texture != floor_texture ) old_floor_texture.Dispose();
			old_floor_texture = floor_texture;
			floor_texture = tex;
			floor_size = size;
			fade_total = fade;
			// With no previous picture there is nothing to fade from, so fade_count starts at 0;
			// whenever fade_count is above zero, fade_total equals it and DrawFloor's division is
			// by a nonzero number.
			fade_count = old_floor_texture == null ? 0 : fade;
		}

		public void LoadCubeImage( string file )
		{
			CubeTexture tex;
			try {
				// A file that can't be loaded as a cube map gives a cube of six mid-grey faces
				// instead.
				tex = TextureLoader.FromCubeFile( device, file );
			} catch ( Exception ) {
				tex = new CubeTexture( device, CUBE_FACE_SIZE, 1, Usage.None, Format.X8R8G8B8, Pool.Managed );
				for ( int f = 0; f < 6; f++ ) FillFace( tex, (CubeMapFace)f, null );
			}
			SetCubeTexture( tex );
		}

		/// <summary>
		/// Faces in the order +X, -X, +Y, -Y, +Z, -Z; one that can't be read stays grey.
		/// </summary>
		public void LoadCubeImage( string[] six )
		{
			CubeTexture tex = new CubeTexture( device, CUBE_FACE_SIZE, 1, Usage.None, Format.X8R8G8B8, Pool.Managed );
			for ( int f = 0; f < 6; f++ ) {
				byte[] pixels = null;
				try {
					// Each face is loaded scaled to 256 by 256 in X8R8G8B8 with a box filter and
					// one level, and 256*256*4 = 262144 bytes are copied out of level 0.
					using ( Texture face = TextureLoader.FromFile( device, six[f], CUBE_FACE_SIZE, CUBE_FACE_SIZE, 1, Usage.None, Format.X8R8G8B8, Pool.Managed, Microsoft.DirectX.Direct3D.Filter.Box, Microsoft.DirectX.Direct3D.Filter.None, 0 ) ) {
						pixels = new byte[CUBE_FACE_SIZE * CUBE_FACE_SIZE * 4];
						using ( GraphicsStream stm = face.LockRectangle( 0, LockFlags.ReadOnly ) ) {
							stm.Read( pixels, 0, pixels.Length );
						}
						face.UnlockRectangle( 0 );
					}
				} catch ( Exception ) {
					pixels = null;
				}
				FillFace( tex, (CubeMapFace)f, pixels );
			}
			SetCubeTexture( tex );
		}

		static void FillFace( CubeTexture tex, CubeMapFace face, byte[] pixels )
		{
			if ( pixels == null ) {
				pixels = new byte[CUBE_FACE_SIZE * CUBE_FACE_SIZE * 4];
				// 0x80 in every byte, the X byte included, gives mid-grey.
				for ( int i = 0; i < pixels.Length; i++ ) pixels[i] = 0x80;
			}
			using ( GraphicsStream stm = tex.LockRectangle( face, 0, LockFlags.None ) ) {
				stm.Write( pixels, 0, pixels.Length );
			}
			tex.UnlockRectangle( face, 0 );
		}

		void SetCubeTexture( CubeTexture tex )
		{
			// The previous cube is released here, so no caller may keep using it.
			if ( cube_texture != null ) cube_texture.Dispose();
			cube_texture = tex;
		}

		public void SetupDraw()
		{
			// One white directional light pointing down and slightly toward +X and +Z, plus grey
			// ambient; NormalizeNormals keeps the lighting right for spheres scaled by their
			// radius.
			Light light = device.Lights[0];
			light.Type = LightType.Directional;
			light.Diffuse = Color.White;
			light.Specular = Color.White;
			light.Direction = Vector3.Normalize( new Vector3( 0.3f, -1, 0.5f ) );
			light.Enabled = true;
			light.Update();
			device.RenderState.Ambient = Color.FromArgb( 64, 64, 64 );
			device.RenderState.NormalizeNormals = true;
			device.RenderState.FillMode = FillMode.Solid;
			device.VertexDeclaration = null;
			// Linear filtering on both stages, then stage 1 is switched off, so only stage 0
			// combines textures in the passes that follow.
			for ( int i = 0; i < 2; i++ ) {
				device.SamplerState[i].MagFilter = TextureFilter.Linear;
				device.SamplerState[i].MinFilter = TextureFilter.Linear;
				device.SamplerState[i].MipFilter = TextureFilter.Linear;
			}
			device.SetTexture( 1, null );
			device.TextureState[1].ColorOperation = TextureOperation.Disable;
			device.TextureState[1].AlphaOperation = TextureOperation.Disable;
		}

		/// <summary>
		/// Top-down: each ball's shadow is a dark disc in the floor's shadow texture, fainter the
		/// higher the ball is.
		/// </summary>
		public void DrawShadow()
		{
			Surface oldTarget = device.GetRenderTarget( 0 );
			Surface oldDepth = device.DepthStencilSurface;
			// Depth is not used for the shadow map, so the depth surface is unset; both previous
			// surfaces are put back and released afterwards.
			Surface target = shadow_texture.GetSurfaceLevel( 0 );
			device.SetRenderTarget( 0, target );
			device.DepthStencilSurface = null;
			device.Clear( ClearFlags.Target, Color.White, 1, 0 );

			List<CustomVertex.TransformedColored> v = new List<CustomVertex.TransformedColored>();
			// Maps the floor's 80000-unit span to 512 px at scale 0.0064, so a ball at X 0, Z 0
			// lands at pixel 256, 256 with a radius of 6.4 px; Z is flipped so +Z goes to row 0,
			// the edge where FloorQuad has v 0.
			float scale = SHADOW_SIZE / ( 2 * FLOOR_EDGE );
			foreach ( Ball b in balls ) {
				float cx = ( b.position.X + FLOOR_EDGE ) * scale;
				float cy = ( FLOOR_EDGE - b.position.Z ) * scale;
				float r = b.radius * scale;
				// Grey 96 for a ball resting on the floor, rising by 1 for every 40 units of
				// height; 6360 units above the floor it reaches 255 and disappears into the white
				// clear colour.
				int shade = (int)Math.Min( 255, 96 + ( b.position.Y - b.radius ) / 40 );
				int color = Color.FromArgb( shade, shade, shade ).ToArgb();
				const int SEG = 16;
				for ( int k = 0; k < SEG; k++ ) {
					double a0 = 2 * Math.PI * k / SEG;
					double a1 = 2 * Math.PI * ( k + 1 ) / SEG;
					v.Add( new CustomVertex.TransformedColored( new Vector4( cx, cy, 0.5f, 1 ), color ) );
					v.Add( new CustomVertex.TransformedColored( new Vector4( cx + r * (float)Math.Cos( a0 ), cy + r * (float)Math.Sin( a0 ), 0.5f, 1 ), color ) );
					v.Add( new CustomVertex.TransformedColored( new Vector4( cx + r * (float)Math.Cos( a1 ), cy + r * (float)Math.Sin( a1 ), 0.5f, 1 ), color ) );
				}
			}
			if ( v.Count > 0 ) {
				device.RenderState.Lighting = false;
				device.RenderState.AlphaBlendEnable = false;
				device.RenderState.ZBufferEnable = false;
				device.RenderState.CullMode = Cull.None;
				device.VertexFormat = CustomVertex.TransformedColored.Format;
				device.SetTexture( 0, null );
				device.TextureState[0].ColorOperation = TextureOperation.SelectArg1;
				device.TextureState[0].ColorArgument1 = TextureArgument.Diffuse;
				device.DrawUserPrimitives( PrimitiveType.TriangleList, v.Count / 3, v.ToArray() );
			}

			device.SetRenderTarget( 0, oldTarget );
			device.DepthStencilSurface = oldDepth;
			target.Dispose();
			oldTarget.Dispose();
			if ( oldDepth != null ) oldDepth.Dispose();
		}

		/// <summary>
		/// Renders the background and the floor, seen from the middle of the floor at gem height,
		/// into the six faces of the cube the gems reflect and refract.
		/// </summary>
		public void DrawCubeMap()
		{
			// The eye sits at the floor's centre at ball-radius height; look and up follow the
			// CubeMapFace order +X, -X, +Y, -Y, +Z, -Z, and the Y faces use -Z and +Z as up.
			Vector3 eye = new Vector3( 0, BALL_RADIUS, 0 );
			Vector3[] look = { new Vector3( 1, 0, 0 ), new Vector3( -1, 0, 0 ), new Vector3( 0, 1, 0 ), new Vector3( 0, -1, 0 ), new Vector3( 0, 0, 1 ), new Vector3( 0, 0, -1 ) };
			Vector3[] up = { new Vector3( 0, 1, 0 ), new Vector3( 0, 1, 0 ), new Vector3( 0, 0, -1 ), new Vector3( 0, 0, 1 ), new Vector3( 0, 1, 0 ), new Vector3( 0, 1, 0 ) };

			Surface oldTarget = device.GetRenderTarget( 0 );
			Surface oldDepth = device.DepthStencilSurface;
			device.DepthStencilSurface = env_depth_surface;
			// 90 degrees with aspect 1 makes the six views meet edge to edge.
			Matrix projection = Matrix.PerspectiveFovLH( (float)( Math.PI / 2 ), 1, camera.nearZ, camera.farZ );
			for ( int f = 0; f < 6; f++ ) {
				Surface face = env_texture.GetCubeMapSurface( (CubeMapFace)f, 0 );
				device.SetRenderTarget( 0, face );
				device.Clear( ClearFlags.Target | ClearFlags.ZBuffer, Color.Black, 1, 0 );
				Matrix view = Matrix.LookAtLH( eye, eye + look[f], up[f] );
				// Only the background and the floor go in, without the balls; the background is
				// drawn here even when isDrawBG is off.
				DrawBackground( view, projection, eye );
				DrawFloor( view, projection );
				face.Dispose();
			}
			device.SetRenderTarget( 0, oldTarget );
			device.DepthStencilSurface = oldDepth;
			oldTarget.Dispose();
			if ( oldDepth != null ) oldDepth.Dispose();
		}

		void DrawBackground( Matrix view, Matrix projection, Vector3 eye )
		{
			// Centring the box on the eye keeps the viewer inside it wherever the camera is.
			device.Transform.World = Matrix.Translation( eye );
			device.Transform.View = view;
			device.Transform.Projection = projection;
			device.RenderState.Lighting = false;
			// Depth test and depth writes are off: the background is drawn first and whatever
			// follows covers it.
			device.RenderState.ZBufferEnable = false;
			device.RenderState.ZBufferWriteEnable = false;
			device.RenderState.AlphaBlendEnable = false;
			device.RenderState.CullMode = Cull.None;
			// bg_bright 0.85 gives a factor of 216, darkening the cube picture to about 85%.
			int b = (int)( Math.Min( Math.Max( bg_bright, 0 ), 1 ) * 255 );
			device.RenderState.TextureFactor = Color.FromArgb( 255, b, b, b ).ToArgb();
			device.VertexFormat = CustomVertex.PositionNormal.Format;
			device.SetTexture( 0, cube_texture );
			// The box's camera-space normals are turned back into world directions to choose the
			// texel, so the picture stays fixed to the world as the camera turns.
			UseCubeCoordinates( view, TextureCoordinateIndex.CameraSpaceNormal );
			device.TextureState[0].ColorOperation = TextureOperation.Modulate;
			device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
			device.TextureState[0].ColorArgument2 = TextureArgument.TFactor;
			device.DrawUserPrimitives( PrimitiveType.TriangleList, background.Length / 3, background );
		}

		/// <summary>
		/// Cube-map lookups from a camera-space vector; the texture transform turns it back to
		/// world space.
		/// </summary>
		void UseCubeCoordinates( Matrix view, TextureCoordinateIndex index )
		{
			Matrix inv_rot = Matrix.Invert( view );
			// Clearing the translation row leaves only the rotation, since the coordinates are
			// directions.
			inv_rot.M41 = inv_rot.M42 = inv_rot.M43 = 0;
			device.Transform.Texture0 = inv_rot;
			device.TextureState[0].TextureCoordinateIndex = (int)index;
			device.TextureState[0].TextureTransform = TextureTransform.Count3;
		}

		/// <summary>
		/// The floor picture tiled repeat_count times with its own aspect ratio, cross-faded from
		/// the previous picture, then darkened by the shadow texture.
		/// </summary>
		void DrawFloor( Matrix view, Matrix projection )
		{
			device.Transform.World = Matrix.Identity;
			device.Transform.View = view;
			device.Transform.Projection = projection;
			device.RenderState.Lighting = false;
			device.RenderState.ZBufferEnable = true;
			device.RenderState.ZBufferWriteEnable = true;
			device.RenderState.CullMode = Cull.None;
			device.VertexFormat = CustomVertex.PositionTextured.Format;
			device.TextureState[0].TextureCoordinateIndex = (int)TextureCoordinateIndex.PassThru;
			device.TextureState[0].TextureTransform = TextureTransform.Disable;
			device.TextureState[0].ColorOperation = TextureOperation.Modulate;
			device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
			device.TextureState[0].ColorArgument2 = TextureArgument.TFactor;
			device.TextureState[0].AlphaOperation = TextureOperation.SelectArg1;
			device.TextureState[0].AlphaArgument1 = TextureArgument.TFactor;
			device.SamplerState[0].AddressU = TextureAddress.Wrap;
			device.SamplerState[0].AddressV = TextureAddress.Wrap;
			device.RenderState.AlphaBlendEnable = true;
			device.RenderState.SourceBlend = Blend.SourceAlpha;
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;

			// Tiles keep the picture's shape: repeat_count 1 and a 1600 by 1200 image give u 1
			// across X and v 1.333 along Z, so each tile covers 80000 by 60000 units; Max guards
			// against a zero height.
			float aspect = (float)floor_size.Width / Math.Max( 1, floor_size.Height );
			// Floor opacity is 1 - floor_reflect, so floor_reflect 0.2 draws the floor at alpha
			// 204 over the mirrored balls already drawn, letting 20% of them show through.
			float alpha = 1 - Math.Min( Math.Max( floor_reflect, 0 ), 1 );
			int bright = (int)( Math.Min( Math.Max( floor_bright, 0 ), 1 ) * 255 );
			CustomVertex.PositionTextured[] quad = FloorQuad( repeat_count, repeat_count * aspect );
			device.RenderState.TextureFactor = Color.FromArgb( (int)( alpha * 255 ), bright, bright, bright ).ToArgb();
			device.SetTexture( 0, floor_texture );
			device.DrawUserPrimitives( PrimitiveType.TriangleStrip, 2, quad );
			// The old picture goes on top with its alpha shrinking toward zero; at fade_count 30
			// of 60 it has half the floor's alpha.
			if ( fade_count > 0 && old_floor_texture != null ) {
				float old_alpha = alpha * fade_count / fade_total;
				device.RenderState.TextureFactor = Color.FromArgb( (int)( old_alpha * 255 ), bright, bright, bright ).ToArgb();
				device.SetTexture( 0, old_floor_texture );
				device.DrawUserPrimitives( PrimitiveType.TriangleStrip, 2, quad );
			}

			// The shadows multiply what is under them.
			device.RenderState.ZBufferWriteEnable = false;
			// White, the shadow texture's clear colour, leaves the floor as it was; depth writes
			// stay off for this quad in the floor's plane.
			device.RenderState.SourceBlend = Blend.Zero;
			device.RenderState.DestinationBlend = Blend.SourceColor;
			device.SamplerState[0].AddressU = TextureAddress.Clamp;
			device.SamplerState[0].AddressV = TextureAddress.Clamp;
			device.TextureState[0].ColorOperation = TextureOperation.SelectArg1;
			device.SetTexture( 0, shadow_texture );
			device.DrawUserPrimitives( PrimitiveType.TriangleStrip, 2, FloorQuad( 1, 1 ) );
			device.RenderState.AlphaBlendEnable = false;
			device.RenderState.ZBufferWriteEnable = true;
		}

		/// <summary>
		/// Corners in strip order: -X+Z, +X+Z, -X-Z, +X-Z at height 0, with the texture repeated u
		/// times across X and v times along Z.
		/// </summary>
		static CustomVertex.PositionTextured[] FloorQuad( float u, float v )
		{
			return new CustomVertex.PositionTextured[] {
				new CustomVertex.PositionTextured( new Vector3( -FLOOR_EDGE, 0, FLOOR_EDGE ), 0, 0 ),
				new CustomVertex.PositionTextured( new Vector3( FLOOR_EDGE, 0, FLOOR_EDGE ), u, 0 ),
				new CustomVertex.PositionTextured( new Vector3( -FLOOR_EDGE, 0, -FLOOR_EDGE ), 0, v ),
				new CustomVertex.PositionTextured( new Vector3( FLOOR_EDGE, 0, -FLOOR_EDGE ), u, v ),
			};
		}

		/// <summary>
		/// One frame into the current render target: background, the balls mirrored under the
		/// floor, the floor over them, then every ball but skip that the camera can see.
		/// </summary>
		public void Draw( Camera camera, int skip )
		{
			device.Clear( ClearFlags.Target | ClearFlags.ZBuffer, Color.Black, 1, 0 );
			// The inverse view's translation row is the camera's position in the world.
			Matrix eye_mat = Matrix.Invert( camera.view );
			Vector3 eye = new Vector3( eye_mat.M41, eye_mat.M42, eye_mat.M43 );
			if ( isDrawBG ) {
				DrawBackground( camera.view, camera.projection, eye );
			}
			Frustum frustum = new Frustum( eye_mat, camera.nearZ, camera.farZ, camera.fov, camera.aspectRatio );

			// The mirror pass runs only when the floor lets anything through, and it must come
			// before DrawFloor so the semi-transparent floor blends over it.
			if ( floor_reflect > 0 ) {
				cull_flip = true;
				DrawBalls( camera, frustum, skip );
				cull_flip = false;
			}
			DrawFloor( camera.view, camera.projection );
			// One fade frame is used per Draw, after the floor that shows it.
			if ( fade_count > 0 ) fade_count--;
			DrawBalls( camera, frustum, skip );
		}

		void DrawBalls( Camera camera, Frustum frustum, int skip )
		{
			device.Transform.View = camera.view;
			device.Transform.Projection = camera.projection;
			UseCubeCoordinates( camera.view, TextureCoordinateIndex.CameraSpaceReflectionVector );
			for ( int i = 0; i < balls.Length; i++ ) {
				// skip names one ball to leave out; a value outside 0..count-1 leaves all of them
				// in.
				if ( i == skip ) continue;
				Ball b = balls[i];
				Vector3 center = b.position;
				// Mirror images use the centre reflected through the plane y 0.
				if ( cull_flip ) center.Y = -center.Y;
				// Frustum builds its side planes from far corners behind the eye, so the offset to
				// the ball is tested turned round (flip).
				if ( !frustum.checkSphereBounding( center, b.radius, true ) ) continue;

				// A negative Y scale mirrors the unit sphere, which reverses its winding; DrawBall
				// swaps the cull mode while cull_flip is set.
				Matrix world = Matrix.Scaling( b.radius, cull_flip ? -b.radius : b.radius, b.radius ) * Matrix.Translation( center );
				// Stars go in before the ball, so a transparent ball is blended over them.
				if ( isDragonBall ) DrawStars( world, i );
				device.Transform.World = world;
				DrawBall( b );
			}
			// Restores plain texture coordinates so later passes that don't set them, such as
			// DrawFont, don't get reflection-vector coordinates.
			device.TextureState[0].TextureCoordinateIndex = (int)TextureCoordinateIndex.PassThru;
			device.TextureState[0].TextureTransform = TextureTransform.Disable;
		}

		void DrawBall( Ball b )
		{
			Material m = new Material();
			// Material alpha is 1 - refract/2: refract 0 is opaque and refract 1 gives 127;
			// blending is enabled only when refract is above zero.
			m.Diffuse = Color.FromArgb( (int)( ( 1 - b.refract * 0.5f ) * 255 ), Scale( b.color, b.diffuse ) );
			m.Ambient = Scale( b.color, b.diffuse );
			m.Specular = b.specular;
			m.SpecularSharpness = b.specular_power;
			device.Material = m;
			device.RenderState.Lighting = true;
			device.RenderState.SpecularEnable = true;
			device.RenderState.ZBufferEnable = true;
			device.RenderState.ZBufferWriteEnable = true;
			device.RenderState.CullMode = cull_flip ? Cull.Clockwise : Cull.CounterClockwise;
			device.RenderState.AlphaBlendEnable = b.refract > 0;
			device.RenderState.SourceBlend = Blend.SourceAlpha;
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			// The cube is blended over the lit material by reflect plus refract; a bigger
			// refraction index bends more of the surroundings into the gem.
			float env = Math.Min( 1, b.reflect + b.refract * ( 1 - 1 / Math.Max( 1, b.refract_index ) ) );
			// reflect 0.3, refract 0.5 and index 2 give 0.3 + 0.5 * 0.5 = 0.55, a factor alpha of
			// 140; an index at or below 1 adds nothing for refraction, and the sum is capped at 1.
			device.RenderState.TextureFactor = Color.FromArgb( (int)( env * 255 ), 255, 255, 255 ).ToArgb();
			device.VertexFormat = CustomVertex.PositionNormal.Format;
			device.SetTexture( 0, env_texture );
			// BlendFactorAlpha mixes the cube colour and the lit diffuse colour by the factor's
			// alpha; the output alpha is the material's, which drives the blend set above.
			device.TextureState[0].ColorOperation = TextureOperation.BlendFactorAlpha;
			device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
			device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
			device.TextureState[0].AlphaOperation = TextureOperation.SelectArg1;
			device.TextureState[0].AlphaArgument1 = TextureArgument.Diffuse;
			device.DrawUserPrimitives( PrimitiveType.TriangleList, sphere.Length / 3, sphere );
			device.RenderState.SpecularEnable = false;
		}

		static Color Scale( Color c, float f )
		{
			// Clamps f to 0..1 and drops alpha, so the result is opaque: white scaled by 0.5 gives
			// grey 127.
			f = Math.Min( Math.Max( f, 0 ), 1 );
			return Color.FromArgb( (int)( c.R * f ), (int)( c.G * f ), (int)( c.B * f ) );
		}

		/// <summary>
		/// Ball i carries (i % 7) + 1 stars inside it, each a small five-pointed star.
		/// </summary>
		void DrawStars( Matrix world, int i )
		{
			List<CustomVertex.PositionColored> v = new List<CustomVertex.PositionColored>();
			int color = Color.FromArgb( 255, 96, 0 ).ToArgb();
			// Ball 0 has one star, ball 6 has seven, and ball 7 starts again at one.
			foreach ( Vector3 c in starPosition[( i % 7 ) + 1] ) {
				for ( int k = 0; k < 10; k++ ) {
					v.Add( new CustomVertex.PositionColored( c, color ) );
					v.Add( new CustomVertex.PositionColored( c + StarPoint( k ), color ) );
					v.Add( new CustomVertex.PositionColored( c + StarPoint( k + 1 ), color ) );
				}
			}
			device.Transform.World = world;
			device.RenderState.Lighting = false;
			device.RenderState.AlphaBlendEnable = false;
			device.RenderState.CullMode = Cull.None;
			device.VertexFormat = CustomVertex.PositionColored.Format;
			device.SetTexture( 0, null );
			device.TextureState[0].ColorOperation = TextureOperation.SelectArg1;
			device.TextureState[0].ColorArgument1 = TextureArgument.Diffuse;
			device.DrawUserPrimitives( PrimitiveType.TriangleList, v.Count / 3, v.ToArray() );
		}

		static Vector3 StarPoint( int k )
		{
			double a = Math.PI * k / 5;
			// Ten points 36 degrees apart, alternating outer radius 0.18 and inner radius 0.07,
			// with k 0 at the top; k 10 equals k 0 and closes the star, and 0.4 + 0.18 keeps every
			// star inside the unit sphere.
			float r = ( k & 1 ) == 0 ? 0.18f : 0.07f;
			return new Vector3( (float)Math.Sin( a ) * r, (float)Math.Cos( a ) * r, 0 );
		}

		public void DrawFont( float x, float y, string text, Color color, float scale )
		{
			byte[] codes = new byte[text.Length];
			// Characters above 255 become '?' because a code picks one of 256 cells.
			for ( int i = 0; i < text.Length; i++ ) codes[i] = text[i] < 256 ? (byte)text[i] : (byte)'?';
			DrawFont( x, y, codes, color, scale );
		}

		/// <summary>
		/// Each code is one cell of the 16x16-cell glyph atlas, drawn at pixel x,y; characters
		/// advance by half a cell.
		/// </summary>
		public void DrawFont( float x, float y, byte[] text, Color color, float scale )
		{
			if ( text.Length == 0 ) return;
			CustomVertex.TransformedColoredTextured[] v = new CustomVertex.TransformedColoredTextured[text.Length * 6];
			// Cell size in pixels: scale 0.5 gives 32 px glyphs advancing 16 px each.
			float size = GLYPH_CELL * scale;
			int c = color.ToArgb();
			for ( int i = 0; i < text.Length; i++ ) {
				// Code 65 is column 1, row 4, giving u 0.0625 and t 0.25; each glyph spans 1/16 of
				// the atlas in each direction.
				float u = ( text[i] % 16 ) / 16f;
				float t = ( text[i] / 16 ) / 16f;
				float left = x + i * size / 2;
				// Bit 0 of a corner code means right and bit 1 means bottom; 0,1,2 and 2,1,3 make
				// the two triangles of the cell.
				int[] corner = { 0, 1, 2, 2, 1, 3 };
				for ( int k = 0; k < 6; k++ ) {
					int cx = corner[k] & 1;
					int cy = corner[k] >> 1;
					v[i * 6 + k] = new CustomVertex.TransformedColoredTextured( new Vector4( left + cx * size, y + cy * size, 0.5f, 1 ), c, u + cx / 16f, t + cy / 16f );
				}
			}
			SetOverlayStates( CustomVertex.TransformedColoredTextured.Format, font_texture );
			device.TextureState[0].ColorOperation = TextureOperation.Modulate;
			device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
			device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
			device.TextureState[0].AlphaOperation = TextureOperation.Modulate;
			device.TextureState[0].AlphaArgument1 = TextureArgument.TextureColor;
			device.TextureState[0].AlphaArgument2 = TextureArgument.Diffuse;
			device.DrawUserPrimitives( PrimitiveType.TriangleList, text.Length * 2, v );
		}

		/// <summary>
		/// The states the overlays share: no depth, no light, alpha-blended.
		/// </summary>
		void SetOverlayStates( VertexFormats format, BaseTexture texture )
		{
			device.RenderState.ZBufferEnable = false;
			device.RenderState.Lighting = false;
			device.RenderState.CullMode = Cull.None;
			device.RenderState.AlphaBlendEnable = true;
			device.RenderState.SourceBlend = Blend.SourceAlpha;
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			device.VertexFormat = format;
			device.SetTexture( 0, texture );
		}

		/// <summary>
		/// Triangles given in screen pixels of this scene's client area, alpha-blended.
		/// </summary>
		public void DrawTriangles( CustomVertex.PositionColored[] triangles )
		{
			// Fewer than three vertices draw nothing; when the count isn't divisible by three, the
			// leftover vertices are dropped.
			if ( triangles.Length < 3 ) return;
			device.Transform.World = Matrix.Identity;
			device.Transform.View = Matrix.Identity;
			// Top 0 and bottom clientSize.Height make y grow downward, as window pixels do.
			device.Transform.Projection = Matrix.OrthoOffCenterLH( 0, clientSize.Width, clientSize.Height, 0, -1, 1 );
			SetOverlayStates( CustomVertex.PositionColored.Format, null );
			device.TextureState[0].ColorOperation = TextureOperation.SelectArg1;
			device.TextureState[0].ColorArgument1 = TextureArgument.Diffuse;
			device.TextureState[0].AlphaOperation = TextureOperation.SelectArg1;
			device.TextureState[0].AlphaArgument1 = TextureArgument.Diffuse;
			device.DrawUserPrimitives( PrimitiveType.TriangleList, triangles.Length / 3, triangles );
		}
	}
}
