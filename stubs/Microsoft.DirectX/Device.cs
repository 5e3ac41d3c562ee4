// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): a device with no adapter. It holds
// what is set on it and draws nothing. It is not Microsoft's library.
using System;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware }
    public enum CreateFlags { SoftwareVertexProcessing }
    public enum Format { Unknown, R8G8B8, R5G6B5, X1R5G5B5 }
    public enum DepthFormat { D16 }
    public enum PresentInterval { Immediate }
    public enum SwapEffect { Discard }
    public enum FillMode { Solid, WireFrame }
    public enum Cull { None }
    public enum Blend { SourceAlpha, InvSourceAlpha }
    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2 }
    public enum PrimitiveType { TriangleStrip }
    [Flags]
    public enum VertexFormats { Position = 1, Diffuse = 2, Texture1 = 4 }
    public enum Usage { }
    public enum Pool { Managed }
    public enum Filter { None }

    public class PresentParameters
    {
        public bool EnableAutoDepthStencil;
        public DepthFormat AutoDepthStencilFormat;
        public int BackBufferCount;
        public Control DeviceWindow;
        public PresentInterval PresentationInterval;
        public SwapEffect SwapEffect;
        public bool Windowed;
        public int BackBufferWidth;
        public int BackBufferHeight;
        public Format BackBufferFormat;
    }

    public static class Manager
    {
        /// <summary>
        /// There is no adapter, so no format is supported.
        /// </summary>
        public static bool CheckDeviceType(int adapter, DeviceType checkType, Format displayFormat, Format backBufferFormat, bool windowed)
        {
            return false;
        }
    }

    public class RenderStateManager
    {
        public bool Lighting;
        public FillMode FillMode;
        public Cull CullMode;
        public bool AlphaTestEnable;
        public bool AlphaBlendEnable;
        public Blend SourceBlend;
        public Blend DestinationBlend;
        public bool ZBufferEnable;
    }

    public class Transforms
    {
        public Matrix Projection;
        public Matrix View;
        public Matrix World;
    }

    public class CustomVertex
    {
        public struct PositionColored
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;
        }

        public struct PositionColoredTextured
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse | VertexFormats.Texture1;
            public Vector3 Position;
            public int Color;
            public float Tu;
            public float Tv;
        }
    }

    public class Device : IDisposable
    {
        private RenderStateManager renderState = new RenderStateManager();
        private Transforms transform = new Transforms();

        /// <summary>
        /// The constructor creates nothing and keeps none of its arguments, whereas Managed DirectX
        /// creates a Direct3D device for the given window.
        /// </summary>
        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
        {
        }

        // Never raised: a device that draws nothing is never lost.
#pragma warning disable 67
        public event EventHandler DeviceLost;
        public event EventHandler DeviceReset;
#pragma warning restore 67

        public RenderStateManager RenderState { get { return renderState; } }
        public Transforms Transform { get { return transform; } }
        public VertexFormats VertexFormat { get; set; }

        /// <summary>
        /// These have empty bodies in this stub, whereas Managed DirectX clears the buffers,
        /// renders the scene's primitives and presents the back buffer to the window.
        /// </summary>
        public void Clear(ClearFlags flags, int color, float zdepth, int stencil) { }
        public void BeginScene() { }
        public void EndScene() { }
        public void Present() { }
        public void SetTexture(int stage, Texture texture) { }
        public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData) { }
        public void Dispose() { }
    }
}
