/*
 * Copies what one monitor shows into a new Bitmap. GDI blits from the whole desktop's device
 * context (GetDC with a zero handle) into the bitmap's own context, and then both contexts are
 * released. The caller owns and disposes the returned bitmap.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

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
			// Source offsets are desktop coordinates, so a monitor whose Bounds start at (1920, 0)
			// is read from desktop pixel (1920, 0) into image pixel (0, 0).
			GDI32.BitBlt( hDCImage, 0, 0, image.Width, image.Height, hDCScreen, screen.Bounds.Left, screen.Bounds.Top, GDI32.SRCCOPY );
			graphics.ReleaseHdc( hDCImage );
			graphics.Dispose();
			USER32.ReleaseDC( hWnd, hDCScreen );
			return image;
		}
	}
}
