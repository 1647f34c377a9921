/*
 * Holds an orbiting camera made of a pivot position, a distance, and yaw/pitch angles stored as
 * fixed-point integers, plus perspective settings. get_matrix and SetByMatrix convert between
 * these values and a placement matrix. updateProjection must be called after fov, aspectRatio,
 * nearZ, farZ or slide change so that projection0 and projection match them.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace DRATATIA
{
	public class Camera
	{
		public float fov;
		public float aspectRatio;
		public Microsoft.DirectX.Vector3 position;
		public float distance;
		public int ry;
		public int rx;
		public float nearZ;
		public float farZ;
		public Microsoft.DirectX.Matrix world;
		public Microsoft.DirectX.Matrix view;
		public Microsoft.DirectX.Matrix projection;

		public Microsoft.DirectX.Matrix slide;
		public Microsoft.DirectX.Matrix projection0;		// device が作り直されたときし更新されるもの

		public Camera Clone()
		{
			// Every field is a float, int or DirectX struct, so the copy shares no state with the
			// original.
			return (Camera)this.MemberwiseClone();
		}

		public Camera()
		{
			this.reset();
		}

		public void reset()
		{
			position = new Microsoft.DirectX.Vector3( 0, 0, 0 );
			distance = 10000;
			ry = 0;
			// Only the upper 16 bits count, at 65536 steps per turn: 0x2000 = 8192 steps, which is
			// 45 degrees of pitch.
			rx = 0x20000000;

			fov = 45;
			aspectRatio = 1024.0f / 768.0f;
			nearZ = 100;
			farZ = 200000;

			slide = Microsoft.DirectX.Matrix.Identity;
		}

		public Microsoft.DirectX.Matrix get_matrix()
		{
			Microsoft.DirectX.Matrix mat_trans = Microsoft.DirectX.Matrix.Translation( position );
			Microsoft.DirectX.Matrix mat_ry = Microsoft.DirectX.Matrix.RotationY( (float)(2.0 * Math.PI)*((ry >> 16) & 0xFFFF) / 65536.0f );
			Microsoft.DirectX.Matrix mat_rx = Microsoft.DirectX.Matrix.RotationX( (float)(2.0 * Math.PI)*((rx >> 16) & 0xFFFF) / 65536.0f );
			Microsoft.DirectX.Matrix mat_d = Microsoft.DirectX.Matrix.Translation( 0, 0, -distance );
			// With row vectors the eye moves back by distance along -Z, then pitches, then yaws,
			// and then moves to the pivot position.
			return mat_d * mat_rx * mat_ry * mat_trans;
		}

		public Microsoft.DirectX.Matrix get_rot_matrix()
		{
			Microsoft.DirectX.Matrix mat_ry = Microsoft.DirectX.Matrix.RotationY( (float)(2.0 * Math.PI)*((ry >> 16) & 0xFFFF) / 65536.0f );
			Microsoft.DirectX.Matrix mat_rx = Microsoft.DirectX.Matrix.RotationX( (float)(2.0 * Math.PI)*((rx >> 16) & 0xFFFF) / 65536.0f );
			return mat_rx * mat_ry;
		}

		public void SetByMatrix( Microsoft.DirectX.Matrix m )
		{
			position.X = m.M41;
			position.Y = m.M42;
			position.Z = m.M43;

			// Yaw and pitch are read from the matrix's third row, which is its rotated Z axis.
			ry = ((int)((32768.0 - Math.Atan2( m.M31, m.M33 )*65536.0/(2.0*Math.PI)) ) & 0xffff) << 16;
			rx = ((int)((     -Math.Atan2( m.M32, Math.Sqrt( m.M31*m.M31 + m.M33*m.M33 ) ))*65536.0/(2.0*Math.PI)) & 0xffff) << 16;
			distance = 50;

			Microsoft.DirectX.Matrix rot_mat = get_rot_matrix();

			Microsoft.DirectX.Vector3 v = new Microsoft.DirectX.Vector3( 0, 0, distance );
			v.TransformCoordinate( rot_mat );
			// Moves the pivot forward by distance, so get_matrix places the eye back at the
			// matrix's translation.
			position += v;
		}

		public void updateProjection()
		{
			this.projection0 = Microsoft.DirectX.Matrix.PerspectiveFovLH( (float)(fov*Math.PI/180), aspectRatio, nearZ, farZ );
			// slide is applied after the projection, so it shifts the image in clip space.
			this.projection = this.projection0 * this.slide;
		}
	}
}
