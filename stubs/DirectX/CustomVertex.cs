// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX / Microsoft.DirectX.Direct3D), written for
// this project; it draws nothing. The fixed-function vertex layouts the project fills.
namespace Microsoft.DirectX.Direct3D
{
    public class CustomVertex
    {
        public struct TransformedColoredTextured
        {
            public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse | VertexFormats.Texture1;
            public float X, Y, Z, Rhw;
            public int Color;
            public float Tu, Tv;

            public TransformedColoredTextured(Vector4 position, int color, float u, float v)
            {
                X = position.X; Y = position.Y; Z = position.Z; Rhw = position.W;
                Color = color;
                Tu = u; Tv = v;
            }
        }

        public struct TransformedColored
        {
            public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse;
            public float X, Y, Z, Rhw;
            public int Color;

            public TransformedColored(Vector4 position, int color)
            {
                X = position.X; Y = position.Y; Z = position.Z; Rhw = position.W;
                Color = color;
            }
        }

        public struct PositionColored
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;
            public float X, Y, Z;
            public int Color;

            public PositionColored(Vector3 position, int color) : this(position.X, position.Y, position.Z, color) { }

            public PositionColored(float x, float y, float z, int color)
            {
                X = x; Y = y; Z = z;
                Color = color;
            }

            public Vector3 Position
            {
                get { return new Vector3(X, Y, Z); }
                set { X = value.X; Y = value.Y; Z = value.Z; }
            }
        }

        public struct PositionNormal
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal;
            public float X, Y, Z;
            public float Nx, Ny, Nz;

            public PositionNormal(Vector3 position, Vector3 normal)
            {
                X = position.X; Y = position.Y; Z = position.Z;
                Nx = normal.X; Ny = normal.Y; Nz = normal.Z;
            }

            public Vector3 Position
            {
                get { return new Vector3(X, Y, Z); }
                set { X = value.X; Y = value.Y; Z = value.Z; }
            }

            public Vector3 Normal
            {
                get { return new Vector3(Nx, Ny, Nz); }
                set { Nx = value.X; Ny = value.Y; Nz = value.Z; }
            }
        }

        public struct PositionNormalTextured
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1;
            public float X, Y, Z;
            public float Nx, Ny, Nz;
            public float Tu, Tv;

            public PositionNormalTextured(Vector3 position, Vector3 normal, float u, float v)
            {
                X = position.X; Y = position.Y; Z = position.Z;
                Nx = normal.X; Ny = normal.Y; Nz = normal.Z;
                Tu = u; Tv = v;
            }
        }

        public struct PositionTextured
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;
            public float X, Y, Z;
            public float Tu, Tv;

            public PositionTextured(Vector3 position, float u, float v)
            {
                X = position.X; Y = position.Y; Z = position.Z;
                Tu = u; Tv = v;
            }
        }
    }
}
