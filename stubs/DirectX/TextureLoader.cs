// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX / Microsoft.DirectX.Direct3D), written for
// this project; it draws nothing. D3DX's texture loader: real image files in, real pixels out.
// A file it cannot read throws InvalidDataException, as D3DX does.
namespace Microsoft.DirectX.Direct3D
{
    public struct ImageInformation
    {
        public int Width, Height, Depth, MipLevels;
        public Format Format;
        public ResourceType ResourceType;
        public ImageFileFormat ImageFileFormat;
    }

    public static class TextureLoader
    {
        public static ImageInformation ImageInformationFromFile(string srcFile)
        {
            return ImageFiles.Read(srcFile, false).Info;
        }

        /// <summary>A one-level texture of the file's own size.</summary>
        public static Texture FromFile(Device device, string srcFile)
        {
            return FromFile(device, srcFile, 0, 0, 1, Usage.None, Format.Unknown, Pool.Managed, Filter.Triangle, Filter.Box, 0);
        }

        /// <summary>
        /// A texture of width x height (0: the file's own size) and mipLevels levels (0: the whole
        /// chain), each level scaled from the picture with filter (level 0) or mipFilter. Pixels
        /// equal to colorKey (ARGB, 0: none) become transparent black. A cube map gives its +X face.
        /// </summary>
        public static Texture FromFile(Device device, string srcFile, int width, int height, int mipLevels,
            Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
        {
            Picture picture = ImageFiles.Read(srcFile, true);
            Texture texture = new Texture(device,
                width > 0 ? width : picture.Info.Width, height > 0 ? height : picture.Info.Height,
                mipLevels, usage, TextureFormat(format, picture), pool);
            Fill(texture, picture, filter, mipFilter, colorKey);
            return texture;
        }

        public static CubeTexture FromCubeFile(Device device, string srcFile)
        {
            return FromCubeFile(device, srcFile, 0, 1, Usage.None, Format.Unknown, Pool.Managed, Filter.Triangle, Filter.Box, 0);
        }

        /// <summary>A cube texture from a cube map .dds, its faces scaled to size (0: the file's own).</summary>
        public static CubeTexture FromCubeFile(Device device, string srcFile, int size, int mipLevels,
            Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
        {
            Picture picture = ImageFiles.Read(srcFile, true);
            if (picture.Info.ResourceType != ResourceType.CubeTexture)
                throw new InvalidDataException(srcFile + " is not a cube map.");
            CubeTexture texture = new CubeTexture(device, size > 0 ? size : picture.Info.Width,
                mipLevels, usage, TextureFormat(format, picture), pool);
            Fill(texture, picture, filter, mipFilter, colorKey);
            return texture;
        }

        /// <summary>
        /// The texture saved as an image file, positioned at its start: level 0 (of the +X face for
        /// a cube map) as BMP, JPG, PNG or TGA; the whole texture, every face and level, as DDS.
        /// </summary>
        public static GraphicsStream SaveToStream(ImageFileFormat destFormat, BaseTexture srcTexture)
        {
            return new GraphicsStream(ImageFiles.Write(destFormat, srcTexture), true);
        }

        static Format TextureFormat(Format requested, Picture picture)
        {
            if (requested != Format.Unknown) return requested;
            return picture.Info.Format != Format.Unknown ? picture.Info.Format : Format.A8R8G8B8;
        }

        static void Fill(BaseTexture texture, Picture picture, Filter filter, Filter mipFilter, int colorKey)
        {
            for (int face = 0; face < texture.FaceCount; face++)
            {
                byte[] source = picture.Faces[face];
                if (colorKey != 0)
                {
                    source = (byte[])source.Clone();
                    for (int i = 0; i < source.Length; i += 4)
                        if ((source[i + 3] << 24 | source[i + 2] << 16 | source[i + 1] << 8 | source[i]) == colorKey)
                            source[i] = source[i + 1] = source[i + 2] = source[i + 3] = 0;
                }
                for (int level = 0; level < texture.LevelCount; level++)
                {
                    Surface surface = texture.GetSurface(face, level);
                    surface.Pixels = ImageFiles.Resize(source, picture.Info.Width, picture.Info.Height,
                        surface.Description.Width, surface.Description.Height, level == 0 ? filter : mipFilter);
                }
            }
        }
    }
}
