/*
 * Blends two colours linearly with t clamped to 0..1 and alpha dropped; t 0.25 from black to white
 * gives grey 63.
 */
using System;
using System.Drawing;

namespace DRATATIA
{
	public static class CMath
	{
		public static Color	LerpColor( Color x, Color y, float t )
		{
			t = Math.Min( Math.Max( 0, t ), 1 );
			float r = x.R*(1-t) + y.R*t;
			float g = x.G*(1-t) + y.G*t;
			float b = x.B*(1-t) + y.B*t;
			return Color.FromArgb( (int)r, (int)g, (int)b );
		}
	}
}
