// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX / Microsoft.DirectX.Direct3D), written for
// this project; it draws nothing. Reading and writing image files for TextureLoader: BMP, JPG, PNG,
// GIF, TIFF through System.Drawing; TGA and 2D .dds decoded by the package Pfim; cube map .dds
// (uncompressed 32-bit) and the .dds header read here. Pixels are B, G, R, A bytes.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.Direct3D
{
    /// <summary>A decoded file: its information and the level-0 pixels of each face (one, or six for a cube).</summary>
    internal sealed class Picture
    {
        public ImageInformation Info;
        public byte[][] Faces;
    }

    internal static class ImageFiles
    {
        const uint DdsMagic = 0x20534444;          // "DDS "
        const uint DdsdMipMapCount = 0x20000, DdsdDepth = 0x800000;
        const uint DdpfAlphaPixels = 0x1, DdpfRgb = 0x40;
        const uint DdsCaps2CubeMap = 0x200, DdsCaps2AllFaces = 0xFC00, DdsCaps2Volume = 0x200000;

        /// <summary>Reads the file's information, and its pixels too when pixels is true.</summary>
        public static Picture Read(string file, bool pixels)
        {
            try
            {
                byte[] start = new byte[128];
                int length;
                using (FileStream stream = File.OpenRead(file))
                    length = stream.Read(start, 0, start.Length);
                Array.Resize(ref start, length);
                if (length >= 4 && BitConverter.ToUInt32(start, 0) == DdsMagic)
                    return ReadDds(pixels ? File.ReadAllBytes(file) : start, pixels);
                if (string.Equals(Path.GetExtension(file), ".tga", StringComparison.OrdinalIgnoreCase))
                    return ReadWithPfim(File.ReadAllBytes(file), true, ImageFileFormat.Tga);
                return ReadWithGdiPlus(file);
            }
            catch (DirectXException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new InvalidDataException("Cannot read the image file " + file + ": " + e.Message);
            }
        }

        static Picture ReadWithGdiPlus(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            using (Image image = Image.FromStream(stream))
            using (Bitmap bitmap = new Bitmap(image))
            {
                Picture picture = new Picture();
                picture.Info = Information(image.Width, image.Height, 1, Image.IsAlphaPixelFormat(image.PixelFormat),
                    ResourceType.Textures, FileFormat(image.RawFormat));
                picture.Faces = new byte[][] { FromBitmap(bitmap) };
                return picture;
            }
        }

        // D3DX knows no GIF or TIFF: those, decoded by System.Drawing all the same, are called BMP.
        static ImageFileFormat FileFormat(ImageFormat format)
        {
            if (format.Equals(ImageFormat.Jpeg)) return ImageFileFormat.Jpg;
            if (format.Equals(ImageFormat.Png)) return ImageFileFormat.Png;
            return ImageFileFormat.Bmp;
        }

        static Picture ReadDds(byte[] data, bool pixels)
        {
            if (data.Length < 128) throw new InvalidDataException("The .dds header is cut short.");
            Func<int, uint> header = i => BitConverter.ToUInt32(data, 4 + 4 * i);
            uint flags = header(1), pixelFlags = header(19), bitCount = header(21), caps2 = header(27);
            int height = (int)header(2), width = (int)header(3);
            bool rgb32 = (pixelFlags & DdpfRgb) != 0 && bitCount == 32;
            bool alpha = (pixelFlags & DdpfAlphaPixels) != 0 && header(25) != 0;
            ResourceType type = (caps2 & DdsCaps2CubeMap) != 0 ? ResourceType.CubeTexture
                : (caps2 & DdsCaps2Volume) != 0 ? ResourceType.VolumeTexture : ResourceType.Textures;

            Picture picture = new Picture();
            picture.Info = Information(width, height, type == ResourceType.VolumeTexture && (flags & DdsdDepth) != 0 ? (int)header(5) : 1,
                alpha, type, ImageFileFormat.Dds);
            // This reports the file's full mip count, though only level 0 is decoded. D3DX loads
            // every level stored in the file.
            picture.Info.MipLevels = (flags & DdsdMipMapCount) != 0 ? Math.Max(1, (int)header(6)) : 1;
            if (!rgb32) picture.Info.Format = Format.Unknown;
            if (!pixels) return picture;

            // D3DX loads volume textures from a .dds, and also compressed or 16-bit cube maps.
            // This stub throws for volumes here, and below for any cube map that is not
            // uncompressed 32-bit.
            if (type == ResourceType.VolumeTexture)
                throw new InvalidDataException("Volume textures are not read.");
            if (type == ResourceType.Textures)
            {
                Picture decoded = ReadWithPfim(data, alpha || !rgb32, ImageFileFormat.Dds);
                picture.Faces = decoded.Faces;
                return picture;
            }

            // Cube map: the faces present follow the header in the order +X -X +Y -Y +Z -Z, each
            // with its whole mip chain. Only uncompressed 32-bit pixels are read.
            if (!rgb32 || header(20) != 0 || width != height)
                throw new InvalidDataException("Only uncompressed 32-bit cube maps are read.");
            long faceBytes = 0;
            for (int level = 0; level < picture.Info.MipLevels; level++)
                faceBytes += (long)Math.Max(1, width >> level) * Math.Max(1, height >> level) * 4;
            uint present = (caps2 & DdsCaps2AllFaces) != 0 ? caps2 & DdsCaps2AllFaces : DdsCaps2AllFaces;
            uint[] masks = { header(24), header(23), header(22), alpha ? header(25) : 0 };   // B, G, R, A
            picture.Faces = new byte[6][];
            long offset = 128;
            for (int face = 0; face < 6; face++)
            {
                picture.Faces[face] = new byte[width * height * 4];
                if ((present & (0x400u << face)) == 0) continue;
                if (offset + faceBytes > data.Length) throw new InvalidDataException("The .dds file is cut short.");
                byte[] target = picture.Faces[face];
                for (int i = 0; i < width * height; i++)
                {
                    uint value = BitConverter.ToUInt32(data, (int)offset + i * 4);
                    for (int c = 0; c < 4; c++)
                        target[i * 4 + c] = masks[c] != 0 ? Channel(value, masks[c]) : (byte)255;
                }
                offset += faceBytes;
            }
            return picture;
        }

        /// <summary>The bits of value under mask, scaled to 0..255.</summary>
        static byte Channel(uint value, uint mask)
        {
            int shift = 0;
            while ((mask & (1u << shift)) == 0) shift++;
            uint max = mask >> shift;
            return (byte)(((value & mask) >> shift) * 255 / max);
        }

        /// <summary>Decodes a TGA or a 2D .dds with Pfim; without alpha the fourth bytes are 255.</summary>
        static Picture ReadWithPfim(byte[] data, bool alpha, ImageFileFormat fileFormat)
        {
            using (global::Pfim.IImage image = global::Pfim.Pfim.FromStream(new MemoryStream(data)))
            {
                int width = image.Width, height = image.Height;
                int bytesPerPixel = image.Format == global::Pfim.ImageFormat.Rgba32 ? 4
                    : image.Format == global::Pfim.ImageFormat.Rgb24 ? 3
                    : image.Format == global::Pfim.ImageFormat.Rgb8 ? 1 : 0;
                if (bytesPerPixel == 0) throw new InvalidDataException("Pixels of the kind " + image.Format + " are not read.");
                alpha &= bytesPerPixel == 4;
                byte[] pixels = new byte[width * height * 4];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int from = y * image.Stride + x * bytesPerPixel, to = (y * width + x) * 4;
                        for (int c = 0; c < 3; c++)
                            pixels[to + c] = image.Data[from + (bytesPerPixel == 1 ? 0 : c)];
                        pixels[to + 3] = alpha ? image.Data[from + 3] : (byte)255;
                    }
                }
                Picture picture = new Picture();
                picture.Info = Information(width, height, 1, alpha, ResourceType.Textures, fileFormat);
                picture.Faces = new byte[][] { pixels };
                return picture;
            }
        }

        static ImageInformation Information(int width, int height, int depth, bool alpha, ResourceType type, ImageFileFormat fileFormat)
        {
            ImageInformation info = new ImageInformation();
            info.Width = width;
            info.Height = height;
            info.Depth = depth;
            info.MipLevels = 1;
            // D3DX reports the file's own pixel format, such as R8G8B8 for a 24-bit BMP or DXT1
            // for a compressed .dds. This stub reports only A8R8G8B8 or X8R8G8B8, or Unknown for a
            // .dds that is not 32-bit RGB.
            info.Format = alpha ? Format.A8R8G8B8 : Format.X8R8G8B8;
            info.ResourceType = type;
            info.ImageFileFormat = fileFormat;
            return info;
        }

        /// <summary>The texture as the bytes of an image file (see TextureLoader.SaveToStream).</summary>
        public static byte[] Write(ImageFileFormat format, BaseTexture texture)
        {
            Surface surface = texture.GetSurface(0, 0);
            SurfaceDescription d = surface.Description;
            bool alpha = d.Format == Format.A8R8G8B8;
            MemoryStream stream = new MemoryStream();
            if (format == ImageFileFormat.Dds)
            {
                WriteDds(stream, texture, alpha);
            }
            else if (format == ImageFileFormat.Tga)
            {
                byte[] header = new byte[18];
                header[2] = 2;                                  // uncompressed true colour
                BitConverter.GetBytes((ushort)d.Width).CopyTo(header, 12);
                BitConverter.GetBytes((ushort)d.Height).CopyTo(header, 14);
                header[16] = 32;
                header[17] = 0x28;                              // rows top to bottom, 8 alpha bits
                stream.Write(header, 0, header.Length);
                byte[] pixels = (byte[])surface.Pixels.Clone();
                if (!alpha) for (int i = 3; i < pixels.Length; i += 4) pixels[i] = 255;
                stream.Write(pixels, 0, pixels.Length);
            }
            else
            {
                ImageFormat imageFormat = format == ImageFileFormat.Bmp ? ImageFormat.Bmp
                    : format == ImageFileFormat.Jpg ? ImageFormat.Jpeg
                    : format == ImageFileFormat.Png ? ImageFormat.Png : null;
                if (imageFormat == null) throw new NotAvailableException("Images cannot be saved as " + format + ".");
                using (Bitmap bitmap = ToBitmap(surface.Pixels, d.Width, d.Height, alpha && format != ImageFileFormat.Jpg))
                    bitmap.Save(stream, imageFormat);
            }
            return stream.ToArray();
        }

        static void WriteDds(Stream stream, BaseTexture texture, bool alpha)
        {
            // D3DX saves a .dds in the texture's own format, such as DXT1 or R5G6B5. This header
            // always declares 32-bit uncompressed RGB.
            SurfaceDescription d = texture.GetSurface(0, 0).Description;
            bool cube = texture.FaceCount == 6, mips = texture.LevelCount > 1;
            uint[] header = new uint[31];
            header[0] = 124;
            header[1] = 0x1 | 0x2 | 0x4 | 0x8 | 0x1000 | (mips ? DdsdMipMapCount : 0);   // caps, height, width, pitch, pixel format
            header[2] = (uint)d.Height;
            header[3] = (uint)d.Width;
            header[4] = (uint)d.Width * 4;
            header[6] = (uint)texture.LevelCount;
            header[18] = 32;
            header[19] = DdpfRgb | (alpha ? DdpfAlphaPixels : 0);
            header[21] = 32;
            header[22] = 0xFF0000; header[23] = 0xFF00; header[24] = 0xFF; header[25] = alpha ? 0xFF000000 : 0;
            header[26] = 0x1000 | (cube || mips ? 0x8u : 0) | (mips ? 0x400000u : 0);   // texture, complex, mipmap
            header[27] = cube ? DdsCaps2CubeMap | DdsCaps2AllFaces : 0;
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(DdsMagic);
            foreach (uint value in header) writer.Write(value);
            for (int face = 0; face < texture.FaceCount; face++)
                for (int level = 0; level < texture.LevelCount; level++)
                    writer.Write(texture.GetSurface(face, level).Pixels);
            writer.Flush();
        }

        public static byte[] FromBitmap(Bitmap bitmap)
        {
            int width = bitmap.Width, height = bitmap.Height;
            byte[] pixels = new byte[width * height * 4];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * width * 4, width * 4);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return pixels;
        }

        /// <summary>A bitmap of the pixels; without alpha their fourth bytes are ignored.</summary>
        public static Bitmap ToBitmap(byte[] pixels, int width, int height, bool alpha)
        {
            Bitmap bitmap = new Bitmap(width, height, alpha ? PixelFormat.Format32bppArgb : PixelFormat.Format32bppRgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            try
            {
                for (int y = 0; y < height; y++)
                    Marshal.Copy(pixels, y * width * 4, data.Scan0 + y * data.Stride, width * 4);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }

        /// <summary>
        /// The pixels scaled to the new size with a D3DX filter: None copies without scaling (what
        /// falls outside the source is transparent black), Point takes the nearest pixel, Linear
        /// is bilinear and the others (Triangle, Box, ...) average.
        /// </summary>
        public static byte[] Resize(byte[] pixels, int width, int height, int newWidth, int newHeight, Filter filter)
        {
            if (width == newWidth && height == newHeight) return (byte[])pixels.Clone();
            int kind = (int)filter & 0xFF;
            if (kind == (int)Filter.None)
            {
                byte[] copy = new byte[newWidth * newHeight * 4];
                for (int y = 0; y < Math.Min(height, newHeight); y++)
                    Buffer.BlockCopy(pixels, y * width * 4, copy, y * newWidth * 4, Math.Min(width, newWidth) * 4);
                return copy;
            }
            using (Bitmap source = ToBitmap(pixels, width, height, true))
            using (Bitmap target = new Bitmap(newWidth, newHeight, PixelFormat.Format32bppArgb))
            using (Graphics graphics = Graphics.FromImage(target))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.PixelOffsetMode = PixelOffsetMode.Half;
                // Triangle and Box fall to GDI+'s high-quality bilinear here, so results differ
                // pixel by pixel from D3DX's own triangle and box filters.
                graphics.InterpolationMode = kind == (int)Filter.Point ? InterpolationMode.NearestNeighbor
                    : kind == (int)Filter.Linear ? InterpolationMode.Bilinear : InterpolationMode.HighQualityBilinear;
                attributes.SetWrapMode(WrapMode.TileFlipXY);
                graphics.DrawImage(source, new Rectangle(0, 0, newWidth, newHeight), 0, 0, width, height, GraphicsUnit.Pixel, attributes);
                graphics.Flush();
                return FromBitmap(target);
            }
        }
    }
}
