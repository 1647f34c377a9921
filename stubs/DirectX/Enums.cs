// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX / Microsoft.DirectX.Direct3D), written for
// this project; it draws nothing. The enumerations, with Direct3D 9's values.
using System;

namespace Microsoft.DirectX.Direct3D
{
    public enum Format { Unknown = 0, A8R8G8B8 = 21, X8R8G8B8 = 22, R5G6B5 = 23 }

    public enum DepthFormat { D24S8 = 75, D16 = 80 }

    public enum SwapEffect { Discard = 1, Flip = 2, Copy = 3 }

    public enum PresentFlag { None = 0 }

    [Flags]
    public enum CreateFlags
    {
        SoftwareVertexProcessing = 0x20,
        HardwareVertexProcessing = 0x40,
        MixedVertexProcessing = 0x80,
    }

    public enum DeviceType { Hardware = 1, Reference = 2, Software = 3 }

    [Flags]
    public enum Usage { None = 0, RenderTarget = 0x1, DepthStencil = 0x2, Dynamic = 0x200 }

    public enum Pool { Default = 0, Managed = 1, SystemMemory = 2, Scratch = 3 }

    /// <summary>D3DX image filters: the low byte is the kind, the rest are flags.</summary>
    [Flags]
    public enum Filter { None = 1, Point = 2, Linear = 3, Triangle = 4, Box = 5 }

    [Flags]
    public enum LockFlags { None = 0, ReadOnly = 0x10, Discard = 0x2000 }

    public enum CubeMapFace { PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

    public enum ResourceType
    {
        Surface = 1,
        Volume = 2,
        Textures = 3,
        Texture = Textures,
        VolumeTexture = 4,
        CubeTexture = 5,
        VertexBuffer = 6,
        IndexBuffer = 7,
    }

    public enum ImageFileFormat { Bmp = 0, Jpg = 1, Tga = 2, Png = 3, Dds = 4 }

    public enum PrimitiveType { PointList = 1, LineList, LineStrip, TriangleList, TriangleStrip, TriangleFan }

    public enum FillMode { Point = 1, WireFrame, Solid }

    public enum Cull { None = 1, Clockwise, CounterClockwise }

    public enum Blend
    {
        Zero = 1, One, SourceColor, InvSourceColor, SourceAlpha, InvSourceAlpha,
        DestinationAlpha, InvDestinationAlpha, DestinationColor, InvDestinationColor,
    }

    public enum Compare { Never = 1, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }

    public enum TextureOperation
    {
        Disable = 1, SelectArg1 = 2, SelectArg2 = 3, Modulate = 4, Modulate2X = 5, Modulate4X = 6,
        Add = 7, AddSigned = 8, BlendFactorAlpha = 14, BlendCurrentAlpha = 16, Lerp = 26,
    }

    public enum TextureArgument { Diffuse = 0, Current = 1, TextureColor = 2, TFactor = 3, Specular = 4, Temp = 5 }

    public enum TextureFilter { None = 0, Point = 1, Linear = 2, Anisotropic = 3 }

    public enum TextureAddress { Wrap = 1, Mirror, Clamp, Border, MirrorOnce }

    public enum TextureCoordinateIndex
    {
        PassThru = 0,
        CameraSpaceNormal = 0x10000,
        CameraSpacePosition = 0x20000,
        CameraSpaceReflectionVector = 0x30000,
        SphereMap = 0x40000,
    }

    public enum TextureTransform { Disable = 0, Count1, Count2, Count3, Count4, Projected = 256 }

    public enum LightType { Point = 1, Spot, Directional }

    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }

    /// <summary>
    /// Only None is defined in this stub; Managed DirectX also names NonMaskable and two to sixteen
    /// samples.
    /// </summary>
    public enum MultiSampleType { None = 0 }

    [Flags]
    public enum VertexFormats
    {
        None = 0,
        Position = 0x2,
        Transformed = 0x4,
        Normal = 0x10,
        Diffuse = 0x40,
        Specular = 0x80,
        Texture1 = 0x100,
    }
}
