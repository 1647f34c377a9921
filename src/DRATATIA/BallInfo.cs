/*
 * Describes a sphere's surface material (colour, diffuse weight, specular colour and exponent,
 * reflection and refraction weights, refractive index) and keeps a fixed table of such materials
 * chosen by index. IColor holds red, green and blue as separate ints and converts them to and from
 * a packed 0xRRGGBB integer and System.Drawing.Color. The preset table is built with
 * IColor.FromRgb when the class is first used.
 */
using System.Drawing;

namespace DRATATIA
{
	public class BallInfo
	{
		public IColor color;
		public float diffuse;
		public IColor specular;
		public float specular_power;
		public float reflect;
		public float refract;
		/// <summary>
		/// Every preset whose refract is 0 has this set to 1.00.
		/// </summary>
		public float refract_index;
		
		public BallInfo()
		{
		}

		public BallInfo(IColor color, float diffuse, IColor specular, float specular_power, float reflect, float refract, float refract_index)
		{
			this.color = color;
			this.diffuse = diffuse;
			this.specular = specular;
			this.specular_power = specular_power;
			this.reflect = reflect;
			this.refract = refract;
			this.refract_index = refract_index;
		}
		
		/// <summary>
		/// The array holds references, so a preset handed out by GetPreset is shared: changing its
		/// fields changes that preset for every later caller.
		/// </summary>
		private static BallInfo[] PresetBallInfoList = new BallInfo[] {
			new BallInfo(IColor.FromRgb(0xEBC014), 0.50f, IColor.FromRgb(0x707070), 40, 0.90f, 0.00f, 1.00f),
			new BallInfo(IColor.FromRgb(0xFFFFFF), 0.50f, IColor.FromRgb(0x8E8E8E), 40, 0.60f, 0.00f, 1.00f),
			new BallInfo(IColor.FromRgb(0xFFFFFF), 0.13f, IColor.FromRgb(0xC0C0C0), 40, 0.70f, 0.00f, 1.00f),
			new BallInfo(IColor.FromRgb(0xF99F86), 0.50f, IColor.FromRgb(0x909090), 30, 0.60f, 0.00f, 1.00f),
			new BallInfo(IColor.FromRgb(0xECD07B), 0.50f, IColor.FromRgb(0x909090), 30, 0.70f, 0.00f, 1.00f),
			new BallInfo(IColor.FromRgb(0xFFFFFF), 0.63f, IColor.FromRgb(0x303030), 5, 0.10f, 0.00f, 1.00f),
			new BallInfo(IColor.FromRgb(0xFFFFFF), 0.02f, IColor.FromRgb(0x505050), 15, 0.30f, 0.80f, 1.70f),
			new BallInfo(IColor.FromRgb(0xFFFFFF), 0.02f, IColor.FromRgb(0xB0B0B0), 60, 0.30f, 0.80f, 1.50f),
			new BallInfo(IColor.FromRgb(0xFFFFFF), 0.01f, IColor.FromRgb(0xC0C0C0), 90, 0.40f, 0.80f, 2.40f),
			new BallInfo(IColor.FromRgb(0xFC1437), 0.45f, IColor.FromRgb(0xFF8E8E), 78, 0.72f, 0.00f, 1.00f),
			new BallInfo(IColor.FromRgb(0xF4BC39), 0.80f, IColor.FromRgb(0x707070), 40, 0.68f, 0.00f, 1.00f),
			new BallInfo(IColor.FromRgb(0x72FEB0), 0.17f, IColor.FromRgb(0xB0B0B0), 60, 0.27f, 0.78f, 1.50f),
			new BallInfo(IColor.FromRgb(0x84C1FF), 0.05f, IColor.FromRgb(0xA2A2A2), 37, 0.48f, 0.80f, 3.00f),
			new BallInfo(IColor.FromRgb(0xFFB840), 0.17f, IColor.FromRgb(0xB0B0B0), 60, 0.27f, 0.78f, 3.00f),
			new BallInfo(IColor.FromRgb(0xCC77FF), 0.17f, IColor.FromRgb(0xB0B0B0), 60, 0.27f, 0.78f, 3.00f),
			new BallInfo(IColor.FromRgb(0xFF428D), 0.50f, IColor.FromRgb(0xB0B0B0), 60, 0.70f, 0.00f, 1.00f),
			new BallInfo(IColor.FromRgb(0x646464), 0.50f, IColor.FromRgb(0xB0B0B0), 60, 0.70f, 0.00f, 1.00f),
			new BallInfo(IColor.FromRgb(0x5B7BFD), 0.50f, IColor.FromRgb(0x9D9D9D), 24, 0.81f, 0.00f, 1.00f),
		};

		public void Dump()
		{
		}

		/// <summary>
		/// Valid indices are 0 to 17, since the table has 18 entries; any other value throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static BallInfo GetPreset(int n)
		{
			return PresetBallInfoList[n];
		}
	}

	public struct IColor
	{
		public int R;
		public int G;
		public int B;

		public IColor(int r, int g, int b)
		{
			this.R = r;
			this.G = g;
			this.B = b;
		}

		public Color GetColor()
		{
			// Color.FromArgb throws ArgumentException if any component is outside 0–255, and the
			// constructor does not check its arguments.
			return Color.FromArgb(this.R, this.G, this.B);
		}

		public int GetInteger()
		{
			// Expects components in 0–255, or their bits spill into the neighbouring byte; for
			// example R=0x12, G=0x34, B=0x56 gives 0x123456.
			return this.R << 16 | this.G << 8 | this.B;
		} 

		public static IColor FromRgb(int rgb)
		{
			// For 0x123456 this yields r=0x12, g=0x34, b=0x56, and the masks ignore any bits above
			// the low 24.
			int r = (rgb >> 16) & 0xFF;
			int g = (rgb >> 8) & 0xFF;
			int b = (rgb >> 0) & 0xFF;
			return new IColor(r, g, b);
		}

		public static IColor FromColor(Color c)
		{
			// Alpha is dropped, and Color's byte components keep each value within 0–255.
			return new IColor(c.R, c.G, c.B);
		}
	}
}
