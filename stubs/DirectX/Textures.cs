// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX / Microsoft.DirectX.Direct3D), written for
// this project; it draws nothing. Textures and surfaces hold real pixels: 4 bytes a pixel in the
// order B, G, R, A (or X), rows of width * 4 bytes, allocated on first use.
using System;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
    public struct SurfaceDescription
    {
        public int Width, Height;
        public Format Format;
        public Usage Usage;
        public Pool Pool;
    }

    public class Surface : IDisposable
    {
        readonly SurfaceDescription description;
        byte[] pixels;

        internal Surface(int width, int height, Format format, Usage usage, Pool pool)
        {
            if (width < 1 || height < 1) throw new ArgumentOutOfRangeException("width", "A surface is at least 1x1.");
            description.Width = width;
            description.Height = height;
            description.Format = format;
            description.Usage = usage;
            description.Pool = pool;
        }

        public SurfaceDescription Description { get { return description; } }

        internal byte[] Pixels
        {
            get { return pixels ?? (pixels = new byte[description.Width * description.Height * 4]); }
            set { pixels = value; }
        }

        /// <summary>
        /// Does nothing: the getters hand out references to a surface its texture or device keeps
        /// using, the way a COM reference is released while the object lives on.
        /// </summary>
        public void Dispose() { }
    }

    public abstract class BaseTexture : IDisposable
    {
        readonly Surface[,] surfaces;   // [face, level]

        internal BaseTexture(int faces, int width, int height, int levels, Usage usage, Format format, Pool pool)
        {
            if (width < 1 || height < 1) throw new ArgumentOutOfRangeException("width", "A texture is at least 1x1.");
            int fullChain = 1;
            while ((Math.Max(width, height) >> fullChain) > 0) fullChain++;
            levels = levels <= 0 ? fullChain : Math.Min(levels, fullChain);
            surfaces = new Surface[faces, levels];
            for (int face = 0; face < faces; face++)
                for (int level = 0; level < levels; level++)
                    surfaces[face, level] = new Surface(Math.Max(1, width >> level), Math.Max(1, height >> level), format, usage, pool);
        }

        public bool Disposed { get; private set; }

        internal int FaceCount { get { return surfaces.GetLength(0); } }
        internal int LevelCount { get { return surfaces.GetLength(1); } }

        internal Surface GetSurface(int face, int level)
        {
            if (Disposed) throw new ObjectDisposedException(GetType().Name);
            return surfaces[face, level];
        }

        internal GraphicsStream Lock(int face, int level, LockFlags flags)
        {
            return new GraphicsStream(GetSurface(face, level).Pixels, (flags & LockFlags.ReadOnly) == 0);
        }

        public void Dispose()
        {
            if (Disposed) return;
            foreach (Surface surface in surfaces) surface.Pixels = null;
            Disposed = true;
        }
    }

    public class Texture : BaseTexture
    {
        public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool)
            : base(1, width, height, numLevels, usage, format, pool) { }

        /// <summary>A one-level A8R8G8B8 texture holding a copy of the bitmap's pixels.</summary>
        public Texture(Device device, Bitmap image, Usage usage, Pool pool)
            : base(1, image.Width, image.Height, 1, usage, Format.A8R8G8B8, pool)
        {
            GetSurface(0, 0).Pixels = ImageFiles.FromBitmap(image);
        }

        public SurfaceDescription GetLevelDescription(int level) { return GetSurface(0, level).Description; }

        public Surface GetSurfaceLevel(int level) { return GetSurface(0, level); }

        /// <summary>A stream straight onto the level's pixels: writes land in the texture.</summary>
        public GraphicsStream LockRectangle(int level, LockFlags flags) { return Lock(0, level, flags); }

        /// <summary>Nothing to hand back: the stream wrote straight into the pixels. Checks the level.</summary>
        public void UnlockRectangle(int level) { GetSurface(0, level); }
    }

    public class CubeTexture : BaseTexture
    {
        public CubeTexture(Device device, int edgeLength, int levels, Usage usage, Format format, Pool pool)
            : base(6, edgeLength, edgeLength, levels, usage, format, pool) { }

        public SurfaceDescription GetLevelDescription(int level) { return GetSurface(0, level).Description; }

        public Surface GetCubeMapSurface(CubeMapFace faceType, int level) { return GetSurface((int)faceType, level); }

        public GraphicsStream LockRectangle(CubeMapFace faceType, int level, LockFlags flags) { return Lock((int)faceType, level, flags); }

        /// <summary>Nothing to hand back: the stream wrote straight into the pixels. Checks the face and level.</summary>
        public void UnlockRectangle(CubeMapFace faceType, int level) { GetSurface((int)faceType, level); }
    }
}
