// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX / Microsoft.DirectX.Direct3D), written for
// this project; it draws nothing. The device keeps the state it is given and a list of the draw
// calls since BeginScene; Present shows nothing, never fails and keeps a 60 Hz pace.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public class PresentParameters
    {
        public bool Windowed;
        public Format BackBufferFormat;
        public bool EnableAutoDepthStencil;
        public DepthFormat AutoDepthStencilFormat;
        public int BackBufferWidth, BackBufferHeight;
        public SwapEffect SwapEffect = SwapEffect.Discard;
        public PresentFlag PresentFlag;
        public int BackBufferCount;
        public MultiSampleType MultiSample;
    }

    /// <summary>One DrawUserPrimitives call: what it drew and the texture on stage 0 then.</summary>
    public class DrawCall
    {
        public PrimitiveType PrimitiveType;
        public int PrimitiveCount;
        public BaseTexture Texture;
    }

    public class VertexDeclaration
    {
    }

    public class Device : IDisposable
    {
        const int Stages = 8;
        readonly Control renderWindow;
        readonly Surface[] renderTargets = new Surface[4];
        readonly BaseTexture[] textures = new BaseTexture[Stages];
        readonly Stopwatch sincePresent = new Stopwatch();

        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags,
            params PresentParameters[] presentationParameters)
        {
            this.renderWindow = renderWindow;
            DrawCalls = new List<DrawCall>();
            Restore(presentationParameters);
        }

        public event EventHandler DeviceReset;

        /// <summary>
        /// Makes the back buffer and depth surface anew for the parameters, sets every state back
        /// to Direct3D's defaults, as a reset does, then raises DeviceReset.
        /// </summary>
        public void Reset(params PresentParameters[] presentationParameters)
        {
            Restore(presentationParameters);
            if (DeviceReset != null) DeviceReset(this, EventArgs.Empty);
        }

        void Restore(PresentParameters[] presentationParameters)
        {
            PresentParameters p = presentationParameters != null && presentationParameters.Length > 0
                ? presentationParameters[0] : new PresentParameters();
            Size client = renderWindow != null ? renderWindow.ClientSize : Size.Empty;
            int width = p.BackBufferWidth > 0 ? p.BackBufferWidth : Math.Max(1, client.Width);
            int height = p.BackBufferHeight > 0 ? p.BackBufferHeight : Math.Max(1, client.Height);
            Format format = p.BackBufferFormat != Format.Unknown ? p.BackBufferFormat : Format.X8R8G8B8;
            Array.Clear(renderTargets, 0, renderTargets.Length);
            renderTargets[0] = new Surface(width, height, format, Usage.RenderTarget, Pool.Default);
            DepthStencilSurface = p.EnableAutoDepthStencil
                ? CreateDepthStencilSurface(width, height, p.AutoDepthStencilFormat, p.MultiSample, 0, false) : null;
            Array.Clear(textures, 0, textures.Length);
            RenderState = new RenderStates(p.EnableAutoDepthStencil);
            TextureState = new TextureStateManager(Stages);
            SamplerState = new SamplerStateManager(Stages);
            Transform = new Transforms();
            Lights = new LightsCollection();
            Material = new Material();
            VertexFormat = VertexFormats.None;
            VertexDeclaration = null;
        }

        /// <summary>Always cooperative: the device is never lost here.</summary>
        public bool CheckCooperativeLevel(out int result)
        {
            result = 0;
            return true;
        }

        public void BeginScene() { DrawCalls.Clear(); }

        public void EndScene() { }

        /// <summary>
        /// Shows nothing. Like a device with the default presentation interval on a 60 Hz display,
        /// it waits until 1/60 s has passed since this device's previous Present.
        /// </summary>
        public void Present()
        {
            TimeSpan left = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60) - sincePresent.Elapsed;
            if (sincePresent.IsRunning && left > TimeSpan.Zero) Thread.Sleep(left);
            sincePresent.Restart();
        }

        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) { }

        public void Clear(ClearFlags flags, int color, float zdepth, int stencil) { }

        public Surface GetRenderTarget(int renderTargetIndex) { return renderTargets[renderTargetIndex]; }

        public void SetRenderTarget(int renderTargetIndex, Surface renderTarget) { renderTargets[renderTargetIndex] = renderTarget; }

        public Surface DepthStencilSurface { get; set; }

        public Surface CreateDepthStencilSurface(int width, int height, DepthFormat format,
            MultiSampleType multiSample, int multiSampleQuality, bool discard)
        {
            return new Surface(width, height, (Format)format, Usage.DepthStencil, Pool.Default);
        }

        public RenderStates RenderState { get; private set; }
        public TextureStateManager TextureState { get; private set; }
        public SamplerStateManager SamplerState { get; private set; }
        public Transforms Transform { get; private set; }
        public LightsCollection Lights { get; private set; }
        public Material Material { get; set; }
        public VertexFormats VertexFormat { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        public void SetTexture(int stage, BaseTexture texture) { textures[stage] = texture; }

        public BaseTexture GetTexture(int stage) { return textures[stage]; }

        /// <summary>Draws nothing: records the call in DrawCalls.</summary>
        public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData)
        {
            DrawCall call = new DrawCall();
            call.PrimitiveType = primitiveType;
            call.PrimitiveCount = primitiveCount;
            call.Texture = textures[0];
            DrawCalls.Add(call);
        }

        /// <summary>The draw calls since the last BeginScene, oldest first.</summary>
        public List<DrawCall> DrawCalls { get; private set; }

        public void Dispose()
        {
            Array.Clear(renderTargets, 0, renderTargets.Length);
            Array.Clear(textures, 0, textures.Length);
            DepthStencilSurface = null;
            DrawCalls.Clear();
        }
    }
}
