/* Stand-in for the Win32 user32 GetDC/ReleaseDC and gdi32 BitBlt that ScreenCapture
 * (src/DRATATIA/ScreenCapture.cs) P/Invokes, for Mono on X11, which has neither. DRATATIA.exe.config
 * maps user32.dll and gdi32.dll here.
 *   GetDC(NULL)      opens the X display; the "screen DC" is the Display*.
 *   BitBlt           copies root-window pixels (XGetImage) into the GDI+ graphics whose "HDC"
 *                    Mono's Graphics.GetHdc() handed out (libgdiplus' GdipGetDC: the GpGraphics*).
 *   ReleaseDC        closes the display.
 * Only SRCCOPY from the screen DC is supported. Build:
 *   cc -shared -fPIC -o libx11gdi.so x11gdi.c /usr/lib/libgdiplus.so.0 -lX11 */
#include <stdint.h>
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

/* The few libgdiplus entry points used (it ships no headers); they return GpStatus, 0 = Ok. */
int GdipGetDC(void *graphics, void **hdc);
int GdipReleaseDC(void *graphics, void *hdc);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, uint8_t *scan0, void **bitmap);
int GdipDrawImageRectI(void *graphics, void *image, int x, int y, int width, int height);
int GdipDisposeImage(void *image);

#define SRCCOPY 0x00CC0020
#define PixelFormat32bppARGB 0x0026200A

void *GetDC(void *hWnd)
{
	return hWnd ? NULL : (void *)XOpenDisplay(NULL);
}

int ReleaseDC(void *hWnd, void *hdc)
{
	if (!hdc)
		return 0;
	XCloseDisplay((Display *)hdc);
	return 1;
}

/* Turns a pixel field given by its mask into 0..255. */
static uint32_t channel(unsigned long pixel, unsigned long mask)
{
	int shift = 0, bits = 0;
	if (!mask)
		return 0;
	while (!(mask & 1)) { mask >>= 1; shift++; }
	while (mask & 1) { mask >>= 1; bits++; }
	pixel = (pixel >> shift) & ((1UL << bits) - 1);
	return bits >= 8 ? pixel >> (bits - 8) : pixel * 255 / ((1UL << bits) - 1);
}

int BitBlt(void *hdcDst, int xDst, int yDst, int width, int height, void *hdcSrc, int xSrc, int ySrc, int rop)
{
	Display *dpy = hdcSrc;
	Window root;
	XWindowAttributes attr;
	XImage *img;
	uint32_t *argb;
	void *bitmap = NULL, *hdc = NULL;
	int x0, y0, x1, y1, x, y, ok;

	if (!dpy || !hdcDst || rop != SRCCOPY || width <= 0 || height <= 0)
		return 0;
	/* Clip the source to the root window: XGetImage fails (BadMatch) outside it. */
	root = DefaultRootWindow(dpy);
	XGetWindowAttributes(dpy, root, &attr);
	x0 = xSrc < 0 ? 0 : xSrc;
	y0 = ySrc < 0 ? 0 : ySrc;
	x1 = xSrc + width < attr.width ? xSrc + width : attr.width;
	y1 = ySrc + height < attr.height ? ySrc + height : attr.height;
	if (x1 <= x0 || y1 <= y0)
		return 0;
	img = XGetImage(dpy, root, x0, y0, x1 - x0, y1 - y0, AllPlanes, ZPixmap);
	if (!img)
		return 0;
	/* Whatever the X pixel layout, hand GDI+ opaque B,G,R,A bytes (0xAARRGGBB words). */
	argb = malloc((size_t)img->width * img->height * 4);
	for (y = 0; y < img->height; y++)
		for (x = 0; x < img->width; x++) {
			unsigned long p = XGetPixel(img, x, y);
			argb[y * img->width + x] = 0xFF000000u | channel(p, img->red_mask) << 16
				| channel(p, img->green_mask) << 8 | channel(p, img->blue_mask);
		}
	/* GDI+ refuses to draw while its DC is out, so give the DC back, draw, and take it again. */
	GdipReleaseDC(hdcDst, hdcDst);
	ok = GdipCreateBitmapFromScan0(img->width, img->height, img->width * 4, PixelFormat32bppARGB,
		(uint8_t *)argb, &bitmap) == 0
		&& GdipDrawImageRectI(hdcDst, bitmap, xDst + x0 - xSrc, yDst + y0 - ySrc, img->width, img->height) == 0;
	if (bitmap)
		GdipDisposeImage(bitmap);
	GdipGetDC(hdcDst, &hdc);
	free(argb);
	XDestroyImage(img);
	return ok;
}
