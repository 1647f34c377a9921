/*
 * Post-processes a Direct3D back-buffer texture in place using fixed-function passes over
 * full-screen quads. It offers a light blur that mixes in a half-size copy, and a bloom that
 * shrinks the image, keeps only its brightest parts, spreads them with 16 offset taps and adds
 * them back. ResetDevice must run first, and again whenever the back buffer changes, because it
 * stores the device and texture and sizes the half and quarter render targets from the back
 * buffer. DrawBlur and DrawBloom detach depth-stencil, route render target 0 through these
 * buffers, then restore target and depth-stencil but leave the other states as they set them.
 * DrawBuffer is a standalone helper that stretches any texture over the current target.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;

namespace DRATATIA
{
    /*!
     * ガウシアンブラー&ブルームを行うクラス 
     */
    public class Filter
    {
        /// <summary>
        /// Half-size render target. Both filters first downsample the back buffer into it, and the
        /// bloom reuses it for the final upscale.
        /// </summary>
        Texture half;
        /// <summary>
        /// Quarter-size targets. The bloom ping-pongs between q0 and q1 while squaring the image
        /// and spreading its bright parts.
        /// </summary>
        Texture q0;
        Texture q1;

        Device device;
        Texture back_frame_buffer;

        /// <summary>
        /// Level-0 size of the back-buffer texture, read in ResetDevice. All quad corners and uv
        /// shifts are derived from it.
        /// </summary>
        int width;
        int height;

        /// <summary>
        /// Disposes and recreates the three intermediate targets at the new size, using integer
        /// division; e.g. a 1280×720 back buffer gives half 640×360 and q0/q1 320×180. They live in
        /// Pool.Default, so this must be called again after the device is reset and before either
        /// filter draws.
        /// </summary>
        public void ResetDevice(Device device, Texture back_frame_buffer) {
            this.device = device;
            this.back_frame_buffer = back_frame_buffer;

            width = back_frame_buffer.GetLevelDescription(0).Width;
            height = back_frame_buffer.GetLevelDescription(0).Height;

            if(half != null) half.Dispose();
            this.half = new Texture(device, width/2, height/2, 1, 
                Usage.RenderTarget, Format.A8R8G8B8, Pool.Default);
            if(q0 != null) q0.Dispose();
            this.q0 = new Texture(device, width/4, height/4, 1, 
                Usage.RenderTarget, Format.A8R8G8B8, Pool.Default);
            if(q1 != null) q1.Dispose();
            this.q1 = new Texture(device, width/4, height/4, 1, 
                Usage.RenderTarget, Format.A8R8G8B8, Pool.Default);
        }

        /*!
         * 軽量ブラー。後ろのフレームバッファをalphaの濃度で上掛けしてブラーをかける。
         * width、heightが大きい時、フレームレートへの影響はあまりないが、綺麗にかかり過ぎなので不自然になる。
         */
        public void DrawBlur(float alpha) {
            // Depth-stencil is detached while drawing into the smaller targets and reattached at
            // the end. Z testing and writing are also turned off below, so the quads are never
            // rejected by depth.
            Surface tmpDepth = device.DepthStencilSurface;
            device.DepthStencilSurface = null;

            Texture back = back_frame_buffer;
            device.RenderState.FillMode = FillMode.Solid;
            device.RenderState.AlphaTestEnable = false;
            device.RenderState.ZBufferWriteEnable = false;
            device.RenderState.ZBufferEnable = false;
            device.RenderState.CullMode = Cull.None;
            device.VertexDeclaration = null;
            device.VertexFormat = CustomVertex.TransformedColoredTextured.Format;
            // Stage 0 outputs texture colour times the vertex diffuse colour, with alpha taken
            // only from the diffuse. The vertex colour alone therefore controls tint and blend
            // strength.
            device.TextureState[0].ColorOperation = TextureOperation.Modulate;
            device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
            device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
            device.TextureState[0].AlphaOperation = TextureOperation.SelectArg1;
            device.TextureState[0].AlphaArgument1 = TextureArgument.Diffuse;
            device.SamplerState[0].MagFilter = TextureFilter.Linear;
            device.SamplerState[0].MinFilter = TextureFilter.Linear;
            // Clamp addressing keeps linear filtering and shifted uv from pulling in texels from
            // the opposite edge.
            device.SamplerState[0].AddressU = TextureAddress.Clamp;
            device.SamplerState[0].AddressV = TextureAddress.Clamp;
            device.SetTexture(1, null);
            device.TextureState[1].ColorOperation = TextureOperation.Disable;
            device.TextureState[1].AlphaOperation = TextureOperation.Disable;

            device.SetTexture(0, back);
            device.RenderState.AlphaBlendEnable = false;

            // The current target is saved so it can be rebound afterwards. The surface handles
            // fetched here are disposed at the end.
            Surface tsrf0 = device.GetRenderTarget(0);
            Surface bsrf = back.GetSurfaceLevel(0);
            Surface hsrf = half.GetSurfaceLevel(0);
            device.SetRenderTarget(0, hsrf );

            // Four pretransformed vertices (Rhw 1, X and Y in pixels) in strip order
            // (0,0),(1,0),(0,1),(1,1) form two triangles covering a rectangle. This pass fits the
            // whole back buffer into the half target, so linear filtering averages neighbouring
            // texels.
            CustomVertex.TransformedColoredTextured[] v = new CustomVertex.TransformedColoredTextured[4];
            for(int y=0; y<2; ++y) {
                for(int x=0; x<2; ++x) {
                    v[y*2 + x].X = x*width/2;
                    v[y*2 + x].Y = y*height/2;
                    v[y*2 + x].Z = 0.5f;
                    v[y*2 + x].Rhw = 1.0f;
                    v[y*2 + x].Tu = x;
                    v[y*2 + x].Tv = y;
                    v[y*2 + x].Color = Color.White.ToArgb();
                }
            }
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v); 

            // From here the back buffer is the target and half is the source, so the image is
            // never read and written in the same draw.
            device.SetTexture(0, half);
            device.SetRenderTarget(0, bsrf);

            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InvSourceAlpha;

            // alpha is mapped to 0–255 and clamped; e.g. 0.5 gives 127. The next pass then
            // computes back = back·(1−0.498) + upscaled half·0.498, softening the image by mixing
            // in its blurred copy.
            int param = (int)(alpha*255.0f);
            if(param < 0) param = 0;
            else if(param > 255) param = 255;
            for(int y=0; y<2; ++y) {
                for(int x=0; x<2; ++x) {
                    v[y*2 + x].X = x*width;
                    v[y*2 + x].Y = y*height;
                    v[y*2 + x].Z = 0.5f;
                    v[y*2 + x].Rhw = 1.0f;
                    v[y*2 + x].Tu = x;
                    v[y*2 + x].Tv = y;
                    // param becomes the alpha byte over white RGB. For param ≥ 128 the int is
                    // negative, but its bits are the same ARGB value.
                    v[y*2 + x].Color = (param << 24) | 0x00ffffff;
                }
            }
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v);


            // Only render target 0 and depth-stencil are restored. Blend, z and texture-stage
            // states stay as set above.
            device.SetRenderTarget(0, tsrf0);
            hsrf.Dispose();
            bsrf.Dispose();
            tsrf0.Dispose();

            device.DepthStencilSurface = tmpDepth;
            tmpDepth.Dispose();
        }

        /*!
         * gpublurのservant, ガウシアンブラーの設定
         */
        struct BlurInfo
        {
            /// <summary>
            /// DrawBloom multiplies these by delta before adding them to both texture coordinates.
            /// </summary>
            public float x;//uv平行移動
            public float y;
            /// <summary>
            /// Scaled to 0–255 as a grey diffuse colour: 1.0 adds the tap at 255 and 0.5 at 127.
            /// </summary>
            public float p;//寄与率

            public BlurInfo(float x, float y, float p)
            {
                this.x = x;
                this.y = y;
                this.p = p;
            }
        }

        /// <summary>
        /// Sixteen taps. Eight directions at distance about 1 have weight 1 (the 0.7,0.7 diagonals
        /// have length ≈ 0.99), and the same eight directions at distance about 2 have weight 0.5.
        /// </summary>
        BlurInfo[] blur ={
                new BlurInfo(+1.0f,  0.0f, 1.0f),
                new BlurInfo(-1.0f,  0.0f, 1.0f),
                new BlurInfo( 0.0f, +1.0f, 1.0f),
                new BlurInfo( 0.0f, -1.0f, 1.0f),
                new BlurInfo(+0.7f, +0.7f, 1.0f),
                new BlurInfo(-0.7f, -0.7f, 1.0f),
                new BlurInfo(-0.7f, +0.7f, 1.0f),
                new BlurInfo(+0.7f, -0.7f, 1.0f),
                new BlurInfo(+2.0f,  0.0f, 0.5f),
                new BlurInfo(-2.0f,  0.0f, 0.5f),
                new BlurInfo( 0.0f, +2.0f, 0.5f),
                new BlurInfo( 0.0f, -2.0f, 0.5f),
                new BlurInfo(+1.4f, +1.4f, 0.5f),
                new BlurInfo(-1.4f, -1.4f, 0.5f),
                new BlurInfo(-1.4f, +1.4f, 0.5f),
                new BlurInfo(+1.4f, -1.4f, 0.5f),
            };

        /*!
         * 縮小バッファで16方向のブラーをかけ、フレームバッファに重ねてブルームを行う。
         * 解像度が大きいほど性能低下が顕著。
         */
        public void DrawBloom(float alpha) {
            Surface tmpDepth = device.DepthStencilSurface;
            device.DepthStencilSurface = null;

            Texture back = back_frame_buffer;

            device.RenderState.FillMode = FillMode.Solid;
            device.RenderState.AlphaTestEnable = false;
            device.RenderState.ZBufferWriteEnable = false;
            device.RenderState.ZBufferEnable = false;
            device.RenderState.CullMode = Cull.None;
            device.VertexDeclaration = null;
            device.VertexFormat = CustomVertex.TransformedColoredTextured.Format;
            device.TextureState[0].ColorOperation = TextureOperation.Modulate;
            device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
            device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
            device.TextureState[0].AlphaOperation = TextureOperation.SelectArg1;
            device.TextureState[0].AlphaArgument1 = TextureArgument.Diffuse;
            device.SamplerState[0].MagFilter = TextureFilter.Linear;
            device.SamplerState[0].MinFilter = TextureFilter.Linear;
            device.SamplerState[0].AddressU = TextureAddress.Clamp;
            device.SamplerState[0].AddressV = TextureAddress.Clamp;
            device.SetTexture(1, null);
            device.TextureState[1].ColorOperation = TextureOperation.Disable;
            device.TextureState[1].AlphaOperation = TextureOperation.Disable;

            device.SetTexture(0, back);
            device.RenderState.AlphaBlendEnable = false;
            Surface tsrf0 = device.GetRenderTarget(0);
            Surface bsrf = back.GetSurfaceLevel(0);
            Surface hsrf = half.GetSurfaceLevel(0);
            Surface q0srf = q0.GetSurfaceLevel(0);
            Surface q1srf = q1.GetSurfaceLevel(0);

            // over = 192 scales every channel by 192/255 ≈ 0.75 during the shrink, and reps is the
            // number of squaring rounds. delta is the tap spacing in uv units; e.g. on a
            // 320-pixel-wide quarter buffer, 0.0075 is about 2.4 texels per unit of BlurInfo
            // offset.
            int white = Color.White.ToArgb();
            int over  = 192;
            int reps  = 3;
            float delta  = 0.0075f;

            device.SetRenderTarget(0, hsrf );
            CustomVertex.TransformedColoredTextured[] v = new CustomVertex.TransformedColoredTextured[4];
            for(int y=0; y<2; ++y) {
                for(int x=0; x<2; ++x) {
                    v[y*2 + x].X = x*width/2;
                    v[y*2 + x].Y = y*height/2;
                    v[y*2 + x].Z = 0.5f;
                    v[y*2 + x].Rhw = 1.0f;
                    v[y*2 + x].Tu = x + 2.0f/width;
                    v[y*2 + x].Tv = y + 2.0f/height;
                    v[y*2 + x].Color = white;
                }
            }
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v); 

            device.SetTexture(0, half);
            device.SetRenderTarget(0, q0srf);

            for(int y=0; y<2; ++y) {
                for(int x=0; x<2; ++x) {
                    v[y*2 + x].X = x*width/4;
                    v[y*2 + x].Y = y*height/4;
                    v[y*2 + x].Z = 0.5f;
                    v[y*2 + x].Rhw = 1.0f;
                    v[y*2 + x].Tu = x + 1.0f/width;
                    v[y*2 + x].Tv = y + 1.0f/height;
                    // This grey diffuse modulates the half-to-quarter downsample into q0.
                    v[y*2 + x].Color = unchecked((int)(0xff000000 | (over<<16) | (over<<8) | over));
                }
            }
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v); 

            for(int y=0; y<2; ++y) {
                for(int x=0; x<2; ++x) {
                    v[y*2 + x].X = x*width/4;
                    v[y*2 + x].Y = y*height/4;
                    v[y*2 + x].Z = 0.5f;
                    v[y*2 + x].Rhw = 1.0f;
                    v[y*2 + x].Tu = x + 1.0f/width;
                    v[y*2 + x].Tv = y + 1.0f/height;
                    v[y*2 + x].Color = white;
                }
            }

            // Each round first draws q0 into q1 with both colour arguments set to the texture, so
            // Modulate squares every channel. It then copies q1 back into q0 with the white
            // diffuse. After 3 rounds a channel c becomes c^8. With the 0.75 scale, full white
            // ends near 0.10, while mid-grey 0.5 (0.376 after scaling) ends near 0.0004, which
            // rounds to 0 in 8 bits, so only the brightest areas survive.
            for(int i=0; i<reps; ++i) {
                device.TextureState[0].ColorArgument2 = TextureArgument.TextureColor;
                device.SetTexture(0, q0);
                device.SetRenderTarget(0, q1srf);
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v); 

                device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
                device.SetTexture(0, q1);
                device.SetRenderTarget(0, q0srf);
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v); 
            }

            // Colour argument 2 is back on diffuse for the remaining passes. q1 holds the same
            // image as q0 and is redrawn into q0 unblended as the centre tap.
            device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
            device.SetTexture(0, q1);
            device.SetRenderTarget(0, q0srf);

            for(int y=0; y<2; ++y) {
                for(int x=0; x<2; ++x) {
                    v[y*2 + x].X = x*width/4;
                    v[y*2 + x].Y = y*height/4;
                    v[y*2 + x].Z = 0.5f;
                    v[y*2 + x].Rhw = 1.0f;
                    v[y*2 + x].Tu = x + 1.0f/width;
                    v[y*2 + x].Tv = y + 1.0f/height;
                    v[y*2 + x].Color = white;
                }
            }
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v); 

            // The diffuse alpha is opaque, so source alpha is 1 and each tap purely adds its
            // weighted, shifted copy of q1 onto q0.
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.One;

            foreach(BlurInfo b in blur) {
                for(int y=0; y<2; ++y) {
                    for(int x=0; x<2; ++x) {
                        v[y*2 + x].X = x*width/4;
                        v[y*2 + x].Y = y*height/4;
                        v[y*2 + x].Z = 0.5f;
                        v[y*2 + x].Rhw = 1.0f;
                        v[y*2 + x].Tu = x + 1.0f/width + b.x*delta;
                        v[y*2 + x].Tv = y + 1.0f/height + b.y*delta;
                        // In a flat bright area at 0.10, the centre plus 8 full and 8 half taps
                        // sum to about 0.10·(1+8+8·0.498) ≈ 1.34. That saturates at 1 in the 8-bit
                        // target, so bright spots spread into solid glows.
                        int weight = (int)(b.p*255.0f);
                        v[y*2 + x].Color = unchecked((int)(0xff000000 | (weight<<16) | (weight<<8) | weight));
                    }
                }
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v); 
            }

            // The spread bloom in q0 is upscaled into half without blending, replacing the
            // downsample stored there earlier.
            device.RenderState.AlphaBlendEnable = false;

            device.SetTexture(0, q0);
            device.SetRenderTarget(0, hsrf);
            for(int y=0; y<2; ++y) {
                for(int x=0; x<2; ++x) {
                    v[y*2 + x].X = x*width/2;
                    v[y*2 + x].Y = y*height/2;
                    v[y*2 + x].Z = 0.5f;
                    v[y*2 + x].Rhw = 1.0f;
                    v[y*2 + x].Tu = x + 1.0f/width;
                    v[y*2 + x].Tv = y + 1.0f/height;
                    v[y*2 + x].Color = white;
                }
            }
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v);

            device.SetTexture(0, half);
            device.SetRenderTarget(0, bsrf);

            // The final composite computes back += half·(param/255). DestinationBlend One means
            // the bloom only ever brightens the frame.
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.One;

            // Clamped as in DrawBlur: alpha 1.0 adds the full bloom and 0 adds nothing.
            int param = (int)(alpha*255.0f);
            if(param < 0) param = 0;
            else if(param > 255) param = 255;
            for(int y=0; y<2; ++y) {
                for(int x=0; x<2; ++x) {
                    v[y*2 + x].X = x*width;
                    v[y*2 + x].Y = y*height;
                    v[y*2 + x].Z = 0.5f;
                    v[y*2 + x].Rhw = 1.0f;
                    v[y*2 + x].Tu = x + 2.0f/width;
                    v[y*2 + x].Tv = y + 2.0f/height;
                    v[y*2 + x].Color = (param << 24) | 0x00ffffff;
                }
            }
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v);


            // The caller's target is restored before the fetched surface handles are released.
            // Render and texture states are left as set here.
            device.SetRenderTarget(0, tsrf0);

            bsrf.Dispose();
            hsrf.Dispose();
            q0srf.Dispose();
            q1srf.Dispose();
            tsrf0.Dispose();

            device.DepthStencilSurface = tmpDepth;
            tmpDepth.Dispose();
            return;
        }

        /*!
         * バッファを描画
         */
        public static void DrawBuffer(Device device, Texture tex, int color) {
            // The quad size comes from the current render target, not from tex, so the texture is
            // stretched over the whole target. The surface handle is disposed once its size is
            // read.
            Surface tmp = device.GetRenderTarget(0);
            int width, height;
            width = tmp.Description.Width;
            height = tmp.Description.Height;
            tmp.Dispose();

            //頂点宣言部
            CustomVertex.TransformedColoredTextured[] v = new CustomVertex.TransformedColoredTextured[4];
            for(int y=0; y<2; ++y) {
                for(int x=0; x<2; ++x) {
                    v[y*2 + x].X = x*width;
                    v[y*2 + x].Y = y*height;
                    v[y*2 + x].Z = 0.5f;
                    v[y*2 + x].Rhw = 1.0f;
                    v[y*2 + x].Tu = x;
                    v[y*2 + x].Tv = y;
                    v[y*2 + x].Color = color;
                }
            }

            // color's alpha sets the blend strength (e.g. 0x80FFFFFF mixes the texture in at about
            // 50%) and its RGB tints it. Unlike the filters, this leaves target and depth-stencil
            // untouched and restores no state.
            device.RenderState.AlphaBlendEnable= true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            device.RenderState.FillMode = FillMode.Solid;
            device.RenderState.AlphaTestEnable = false;
            device.RenderState.ZBufferWriteEnable = false;
            device.RenderState.ZBufferEnable = false;
            device.RenderState.CullMode = Cull.None;
            device.VertexDeclaration = null;
            device.VertexFormat = CustomVertex.TransformedColoredTextured.Format;
            device.SetTexture(0,tex);
            device.TextureState[0].ColorOperation = TextureOperation.Modulate;
            device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
            device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
            device.TextureState[0].AlphaOperation = TextureOperation.SelectArg1;
            device.TextureState[0].AlphaArgument1 = TextureArgument.Diffuse;
            device.SamplerState[0].MagFilter = TextureFilter.Linear;
            device.SamplerState[0].MinFilter = TextureFilter.Linear;
            device.SamplerState[0].AddressU = TextureAddress.Clamp;
            device.SamplerState[0].AddressV = TextureAddress.Clamp;
            device.SetTexture(1, null);
            device.TextureState[1].ColorOperation = TextureOperation.Disable;
            device.TextureState[1].AlphaOperation = TextureOperation.Disable;

            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, v);
        }
    }
}
