// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX / Microsoft.DirectX.Direct3D), written for
// this project; it draws nothing. The device's settable state, starting at Direct3D 9's defaults.
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
    public class RenderStates
    {
        internal RenderStates(bool depthBuffer)
        {
            FillMode = FillMode.Solid;
            ZBufferEnable = depthBuffer;
            ZBufferWriteEnable = true;
            ZBufferFunction = Compare.LessEqual;
            CullMode = Cull.CounterClockwise;
            SourceBlend = Blend.One;
            DestinationBlend = Blend.Zero;
            AlphaFunction = Compare.Always;
            Lighting = true;
            Ambient = Color.FromArgb(0);
            TextureFactor = -1;
        }

        /// <summary>
        /// Every property here only stores its value; in Managed DirectX each get and set goes to
        /// the device's render state.
        /// </summary>
        public FillMode FillMode { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool ZBufferWriteEnable { get; set; }
        public bool ZBufferEnable { get; set; }
        public Cull CullMode { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public bool Lighting { get; set; }
        public bool SpecularEnable { get; set; }
        public bool NormalizeNormals { get; set; }
        public Color Ambient { get; set; }
        public int TextureFactor { get; set; }
        public int ReferenceAlpha { get; set; }
        public Compare AlphaFunction { get; set; }
        public Compare ZBufferFunction { get; set; }
    }

    public class TextureStateManager
    {
        readonly TextureStates[] stages;

        internal TextureStateManager(int count)
        {
            stages = new TextureStates[count];
            for (int i = 0; i < count; i++) stages[i] = new TextureStates(i);
        }

        public TextureStates this[int stage] { get { return stages[stage]; } }
    }

    public class TextureStates
    {
        internal TextureStates(int stage)
        {
            ColorOperation = stage == 0 ? TextureOperation.Modulate : TextureOperation.Disable;
            AlphaOperation = stage == 0 ? TextureOperation.SelectArg1 : TextureOperation.Disable;
            ColorArgument1 = AlphaArgument1 = TextureArgument.TextureColor;
            ColorArgument2 = AlphaArgument2 = TextureArgument.Current;
            TextureCoordinateIndex = stage;
            TextureTransform = TextureTransform.Disable;
        }

        /// <summary>
        /// As with render states, these texture stage settings, and the sampler settings below, are
        /// only stored in this stub, while Managed DirectX reads and writes them on the device.
        /// </summary>
        public TextureOperation ColorOperation { get; set; }
        public TextureOperation AlphaOperation { get; set; }
        public TextureArgument ColorArgument1 { get; set; }
        public TextureArgument ColorArgument2 { get; set; }
        public TextureArgument AlphaArgument1 { get; set; }
        public TextureArgument AlphaArgument2 { get; set; }
        public int TextureCoordinateIndex { get; set; }
        public TextureTransform TextureTransform { get; set; }
    }

    public class SamplerStateManager
    {
        readonly SamplerStates[] stages;

        internal SamplerStateManager(int count)
        {
            stages = new SamplerStates[count];
            for (int i = 0; i < count; i++) stages[i] = new SamplerStates();
        }

        public SamplerStates this[int stage] { get { return stages[stage]; } }
    }

    public class SamplerStates
    {
        internal SamplerStates()
        {
            MagFilter = MinFilter = TextureFilter.Point;
            MipFilter = TextureFilter.None;
            AddressU = AddressV = AddressW = TextureAddress.Wrap;
        }

        public TextureFilter MagFilter { get; set; }
        public TextureFilter MinFilter { get; set; }
        public TextureFilter MipFilter { get; set; }
        public TextureAddress AddressU { get; set; }
        public TextureAddress AddressV { get; set; }
        public TextureAddress AddressW { get; set; }
    }

    public class Transforms
    {
        internal Transforms()
        {
            World = View = Projection = Texture0 = Texture1 = Matrix.Identity;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Matrix Texture0 { get; set; }
        public Matrix Texture1 { get; set; }
    }

    public struct Material
    {
        public Color Diffuse, Ambient, Specular, Emissive;
        public float SpecularSharpness;
    }

    public class LightsCollection
    {
        readonly Dictionary<int, Light> lights = new Dictionary<int, Light>();

        internal LightsCollection() { }

        /// <summary>The light at index, the same object each time.</summary>
        public Light this[int index]
        {
            get
            {
                Light light;
                if (!lights.TryGetValue(index, out light)) lights[index] = light = new Light();
                return light;
            }
        }
    }

    public class Light
    {
        internal Light()
        {
            Type = LightType.Directional;
            Diffuse = Color.White;
            Direction = new Vector3(0, 0, 1);
        }

        public LightType Type { get; set; }
        public Color Diffuse { get; set; }
        public Color Ambient { get; set; }
        public Color Specular { get; set; }
        public Vector3 Direction { get; set; }
        public Vector3 Position { get; set; }
        public float Range { get; set; }
        public bool Enabled { get; set; }

        /// <summary>Hands the light's values to the device; here they are simply kept.</summary>
        public void Update() { }
    }
}
