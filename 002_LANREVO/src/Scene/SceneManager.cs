using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace LANREVO.Scene
{
    /// <summary>
    /// Graphical scene manager class to perform standard tasks
    /// </summary>
    public class SceneManager
    {
        Device m_Device;
        Camera m_Camera;
        List<Texture> m_Textures;
        /// <summary>
        /// Billboards are addressed by ID, not by position. DrawScene re-sorts this list on every
        /// frame, so an index into it is only valid until the next draw.
        /// </summary>
        List<Billboard> m_Billboards;
        /// <summary>
        /// Holds the last ID handed out. It only grows, so the first billboard gets 1 and an ID is
        /// never reused after RemoveBillboard.
        /// </summary>
        int m_BillboardID;
        Color m_BackgroundColor;
        Color m_TransparentColor;
        Microsoft.DirectX.Direct3D.Font m_D3DFont;
        string m_Text;
        Point m_TextCoordinate;
        Color m_TextColor;
        Rectangle m_TextRect;

        public SceneManager(Device direct3D)
        {
            m_Device = direct3D;
            m_Camera = new Camera();
            m_Textures = new List<Texture>();
            m_Billboards = new List<Billboard>();
            m_BillboardID = 0;
            m_BackgroundColor = Color.Black;
            // This is set before any texture loads because AddTexture uses it as the color key.
            // Changing it later affects only textures loaded afterwards.
            this.TransparentColor = Color.Fuchsia;

            // The font is created once here and reused by every DrawScene call.
            m_D3DFont = new Microsoft.DirectX.Direct3D.Font(m_Device,
                new System.Drawing.Font(FontFamily.GenericSansSerif, 12.0f));
            m_Text = "";
            m_TextCoordinate = new Point(10, 30);
            m_TextColor = Color.White;
            m_TextRect = Rectangle.Empty;

            // The vertices carry no normals, so lighting stays off and each vertex's own diffuse
            // color is used as is.
            m_Device.RenderState.Lighting = false;
        }

        /// <summary>
        /// Gets or sets text reference
        /// </summary>
        public string ReferenceText
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }

        /// <summary>
        /// Gets or sets text output coordinates
        /// </summary>
        public Point ReferenceTextCoordinate
        {
            get
            {
                return m_TextCoordinate;
            }
            set
            {
                m_TextCoordinate = value;
            }
        }

        /// <summary>
        /// Gets or sets text color
        /// </summary>
        public Color ReferenceTextColor
        {
            get
            {
                return m_TextColor;
            }
            set
            {
                m_TextColor = value;
            }
        }

        /// <summary>
        /// Gets or sets text region
        /// </summary>
        public Rectangle ReferenceTextRect
        {
            get
            {
                return m_TextRect;
            }
            set
            {
                m_TextRect = value;
            }
        }

        /// <summary>
        /// Gets or sets scene background color
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return m_BackgroundColor;
            }
            set
            {
                m_BackgroundColor = value;
            }
        }

        /// <summary>
        /// Gets or sets transparent color
        /// </summary>
        public Color TransparentColor
        {
            get
            {
                return m_TransparentColor;
            }
            set
            {
                m_TransparentColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the scene camera
        /// </summary>
        public Camera SceneCamera
        {
            get
            {
                return m_Camera;
            }
            set
            {
                m_Camera = value;
            }
        }

        /// <summary>
        /// Gets or sets the lighting effects status
        /// </summary>
        public bool Lighting
        {
            get
            {
                return m_Device.RenderState.Lighting;
            }
            set
            {
                m_Device.RenderState.Lighting = value;
            }
        }

        /// <summary>
        /// Gets or sets the wireframe effect status
        /// </summary>
        public bool Wireframe
        {
            get
            {
                return (m_Device.RenderState.FillMode == FillMode.WireFrame);
            }
            set
            {
                if (value)
                {
                    m_Device.RenderState.FillMode = FillMode.WireFrame;
                }
                else
                {
                    m_Device.RenderState.FillMode = FillMode.Solid;
                }
            }
        }

        /// <summary>
        /// Update scene
        /// </summary>
        /// <param name="timeDiff">Time delta from last update</param>
        public void Update(float timeDiff)
        {
            // Only the camera changes per frame here; a billboard moves only when its Position is
            // set.
            m_Camera.Update(timeDiff);
        }

        /// <summary>
        /// Load texture file and add it to updating list
        /// </summary>
        /// <param name="filename">Texture file</param>
        /// <returns>Texture list index</returns>
        public int AddTexture(string filename)
        {
            // A missing file adds nothing and returns -1. DrawScene indexes m_Textures with a
            // billboard's texture index directly, so only an index from a successful load should
            // reach AddBillboard.
            if (File.Exists(filename))
            {
                // Width, height and mip levels of 0 take the file's own size and a full mip chain.
                // Pixels matching TransparentColor become transparent black, which the alpha test
                // and blending in DrawScene depend on. The managed pool keeps a copy, so the
                // textures outlive a reset of the device.
                m_Textures.Add(TextureLoader.FromFile(m_Device, filename,
                    0, 0, 0, 0, Format.Unknown, Pool.Managed,
                    Filter.None, Filter.None, TransparentColor.ToArgb()));
                // Textures are never removed, so this index stays valid for the life of the
                // manager.
                return (m_Textures.Count - 1);
            }
            return -1;
        }

        /// <summary>
        /// Add billboard to updating list
        /// </summary>
        /// <param name="pos">Position</param>
        /// <param name="size">Size</param>
        /// <param name="textureIndex">Texture list index</param>
        /// <returns>Billboard ID</returns>
        public int AddBillboard(Vector3 pos, float size, int textureIndex)
        {
            // Color.White packs to 0xFFFFFFFF, which is fully opaque with no tint.
            return AddBillboard(pos, size, textureIndex, Color.White);
        }

        /// <summary>
        /// Add coloured billboard to updating list
        /// </summary>
        /// <param name="pos">Position</param>
        /// <param name="size">Size</param>
        /// <param name="textureIndex">Texture list index</param>
        /// <param name="color">Billboard color</param>
        /// <returns>Billboard ID</returns>
        public int AddBillboard(Vector3 pos, float size, int textureIndex, Color color)
        {
            // The counter is incremented first and starts at 0, so IDs start at 1.
            m_BillboardID++;
            m_Billboards.Add(new Billboard(m_BillboardID, pos, size, textureIndex, color.ToArgb()));
            return m_BillboardID;
        }

        /// <summary>
        /// Add coloured billboard and link selected object to updating list
        /// </summary>
        /// <param name="pos">Position</param>
        /// <param name="size">Size</param>
        /// <param name="textureIndex">Texture list index</param>
        /// <param name="color">Billboard color</param>
        /// <param name="linkedObject">Linked object</param>
        /// <returns>Billboard ID</returns>
        public int AddBillboard(Vector3 pos, float size, int textureIndex, Color color, object linkedObject)
        {
            m_BillboardID++;
            m_Billboards.Add(new Billboard(m_BillboardID, pos, size, textureIndex, color.ToArgb(), linkedObject));
            return m_BillboardID;
        }

        /// <summary>
        /// Get specified billboard
        /// </summary>
        /// <param name="id">Billboard ID</param>
        /// <returns>Object</returns>
        public Billboard GetBillboard(int id)
        {
            // Linear search by ID. Returns null when no billboard has that ID, including after it
            // was removed.
            for (int c = m_Billboards.Count, i = 0; i < c; i++)
            {
                if (m_Billboards[i].ID == id)
                {
                    return m_Billboards[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Remove billboard from updating list
        /// </summary>
        /// <param name="id">Billboard ID</param>
        /// <returns>Success</returns>
        public bool RemoveBillboard(int id)
        {
            for (int c = m_Billboards.Count, i = 0; i < c; i++)
            {
                if (m_Billboards[i].ID == id)
                {
                    // Returning right away keeps the cached bound c from running past the shrunk
                    // list.
                    m_Billboards.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Perform raycasting
        /// </summary>
        /// <param name="rayDirection">Ray direction</param>
        /// <returns>Picked object</returns>
        public Billboard Raycast(Vector3 rayDirection)
        {
            // Picks the billboard nearest the camera whose quad is hit by the ray from the camera
            // position. Each quad is rebuilt from the current camera axes in the same way
            // DrawScene builds it.
            int count = m_Billboards.Count;
            Vector3 U, V, IP;
            // -1 means no hit yet, since any real distance replaces it.
            float smallestDistance = -1.0f;
            float distance;
            int index = -1;

            for (int i = 0; i < count; i++)
            {
                Vector3[] vert = new Vector3[4];
                float sz = m_Billboards[i].Size / 2.0f;
                vert[0] = m_Billboards[i].Position - (m_Camera.Right * sz) - (m_Camera.Up * sz);
                vert[1] = m_Billboards[i].Position - (m_Camera.Right * sz) + (m_Camera.Up * sz);
                vert[2] = m_Billboards[i].Position + (m_Camera.Right * sz) - (m_Camera.Up * sz);
                vert[3] = m_Billboards[i].Position + (m_Camera.Right * sz) + (m_Camera.Up * sz);

                // The quad is split into the same two triangles the strip draws, (0,1,2) and
                // (1,2,3). The second triangle is tested only when the first misses.
                if (MathUtils.Intersection.RayTriangle(vert[0], vert[1], vert[2],
                    m_Camera.Position, rayDirection, out U, out V, out distance, out IP))
                {
                    if (smallestDistance < 0.0f || distance < smallestDistance)
                    {
                        smallestDistance = distance;
                        index = i;
                    }
                }
                else if (MathUtils.Intersection.RayTriangle(vert[1], vert[2], vert[3],
                    m_Camera.Position, rayDirection, out U, out V, out distance, out IP))
                {
                    if (smallestDistance < 0.0f || distance < smallestDistance)
                    {
                        smallestDistance = distance;
                        index = i;
                    }
                }
            }
            
            // index is read only after a hit has been recorded.
            if (smallestDistance > 0)
            {
                return m_Billboards[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Draw scene
        /// </summary>
        /// <returns>Success</returns>
        public bool DrawScene()
        {
            // Depth is cleared to 1.0, the far plane, so the first billboard drawn on a pixel
            // passes the depth test.
            m_Device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, m_BackgroundColor.ToArgb(), 1.0f, 0);
            
            // Set render status
            m_Device.RenderState.CullMode = Cull.None;
            // Culling is off so the strip's triangles draw whichever way they wind. Alpha test
            // plus source-alpha blending hide the color-keyed texels and blend the partly
            // transparent ones.
            m_Device.RenderState.AlphaTestEnable = true;
            m_Device.RenderState.AlphaBlendEnable = true;
            m_Device.RenderState.SourceBlend = Blend.SourceAlpha;
            m_Device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            m_Device.RenderState.ZBufferEnable = true;

            // Set transformation matrix
            m_Device.Transform.Projection = m_Camera.Projection;
            // World stays identity because billboard positions are already in world space.
            m_Device.Transform.View = m_Camera.Transform;
            m_Device.Transform.World = Matrix.Identity;

            // All draw calls, the text included, must come between BeginScene and EndScene.
            m_Device.BeginScene();

            // Draw billboards
            int count = m_Billboards.Count;

            if (count > 0)
            {
                m_Device.VertexFormat = CustomVertex.PositionColored.Format;
                m_Device.SetTexture(0, null);
                
                // This format must match the CustomVertex.PositionColoredTextured layout of the
                // array passed to DrawUserPrimitives.
                m_Device.VertexFormat = VertexFormats.Diffuse | VertexFormats.Position | VertexFormats.Texture1;

                CustomVertex.PositionColoredTextured[] vertex = new CustomVertex.PositionColoredTextured[4];

                // Sorts nearest first, and Reverse then makes it farthest first, so blended
                // billboards draw back to front. This reorders m_Billboards itself.
                this.m_Billboards.Sort((Billboard b1, Billboard b2) =>
                {
                    return (b1.Position - m_Camera.Position).Length().CompareTo((b2.Position - m_Camera.Position).Length());
                });

                this.m_Billboards.Reverse();


                // Vertex order is bottom-left, top-left, bottom-right, top-right, which makes the
                // strip's two triangles cover the quad. Tv is 1 at the bottom because texture v
                // grows downward.
                for (int i = 0; i < count; i++)
                {
                    // Size is the full edge length. For example, Size 4 puts each corner 2 units
                    // along the camera's Right and Up axes, so the quad always lies parallel to
                    // the view plane.
                    float sz = m_Billboards[i].Size / 2.0f;

                    // Set texture
                    m_Device.SetTexture(0, m_Textures[m_Billboards[i].Texture]);
             
                    // Set vertex components
                    vertex[0].Position = m_Billboards[i].Position - (m_Camera.Right * sz) - (m_Camera.Up * sz);
                    vertex[0].Tu = 0.0f;
                    vertex[0].Tv = 1.0f;
                    vertex[0].Color = m_Billboards[i].Color;

                    vertex[1].Position = m_Billboards[i].Position - (m_Camera.Right * sz) + (m_Camera.Up * sz);
                    vertex[1].Tu = 0.0f;
                    vertex[1].Tv = 0.0f;
                    vertex[1].Color = m_Billboards[i].Color;

                    vertex[2].Position = m_Billboards[i].Position + (m_Camera.Right * sz) - (m_Camera.Up * sz);
                    vertex[2].Tu = 1.0f;
                    vertex[2].Tv = 1.0f;
                    vertex[2].Color = m_Billboards[i].Color;

                    vertex[3].Position = m_Billboards[i].Position + (m_Camera.Right * sz) + (m_Camera.Up * sz);
                    vertex[3].Tu = 1.0f;
                    vertex[3].Tv = 0.0f;
                    vertex[3].Color = m_Billboards[i].Color;

                    // Draw billboard
                    m_Device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, vertex);
                }
            }

            // Output text
            if (m_Text!="")
            {
                // Text is skipped when empty. An empty m_TextRect draws at m_TextCoordinate;
                // otherwise the text is laid out inside the rectangle.
                if (m_TextRect != Rectangle.Empty)
                {
                    m_D3DFont.DrawText(null, m_Text, m_TextRect, DrawTextFormat.None, m_TextColor);
                }
                else
                {
                    m_D3DFont.DrawText(null, m_Text, m_TextCoordinate, m_TextColor);
                }
            }

            m_Device.EndScene();

            // Present scene
            m_Device.Present();

            return true;
        }
    }

    /// <summary>
    /// Billboard object
    /// </summary>
    public class Billboard
    {
        int m_ID;
        Vector3 m_Position;
        float m_Size;
        int m_TextureIndex;
        /// <summary>
        /// Packed ARGB as produced by Color.ToArgb, copied into every vertex's diffuse color.
        /// </summary>
        int m_Color;
        /// <summary>
        /// The scene only stores this; a caller can read it back from the billboard that Raycast
        /// returns.
        /// </summary>
        object m_LinkedObject;

        /// <summary>
        /// Initialize with specified ID
        /// </summary>
        /// <param name="id">ID</param>
        public Billboard(int id)
        {
            m_ID = id;
            m_Position = new Vector3();
            m_Size = 1.0f;
            m_TextureIndex = 0;
            // Packed ARGB with alpha 0 and white RGB, unlike the 0xFFFFFFFF that AddBillboard gets
            // from Color.White.
            m_Color = 0x00FFFFFF;
        }

        /// <summary>
        /// Initialize other properties
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="pos">Position</param>
        /// <param name="sz">Size</param>
        /// <param name="textureIndex">Texture list index</param>
        /// <param name="color">Color</param>
        public Billboard(int id, Vector3 pos, float sz, int textureIndex, int color)
        {
            m_ID = id;
            m_Position = pos;
            m_Size = sz;
            m_TextureIndex = textureIndex;
            m_Color = color;        
        }

        /// <summary>
        /// Initialize other properties and link object
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="pos">Position</param>
        /// <param name="sz">Size</param>
        /// <param name="textureIndex">Texture list index</param>
        /// <param name="color">Color</param>
        /// <param name="linkedObj">Linked object</param>
        public Billboard(int id, Vector3 pos, float sz, int textureIndex, int color, object linkedObj)
        {
            m_ID = id;
            m_Position = pos;
            m_Size = sz;
            m_TextureIndex = textureIndex;
            m_Color = color;
            m_LinkedObject = linkedObj;
        }

        /// <summary>
        /// Gets or sets billboard ID
        /// </summary>
        public int ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                // Setting an ID here bypasses SceneManager's counter, so two billboards can end up
                // sharing one; GetBillboard then returns whichever comes first in the current
                // order.
                m_ID = value;
            }
        }

        /// <summary>
        /// Gets or sets billboard position
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }

        /// <summary>
        /// Gets or sets billboard size
        /// </summary>
        public float Size
        {
            get
            {
                return m_Size;
            }
            set
            {
                m_Size = value;
            }
        }

        /// <summary>
        /// Gets or sets texture components
        /// </summary>
        public int Texture
        {
            get
            {
                return m_TextureIndex;
            }
            set
            {
                // This is an index into SceneManager's texture list, and DrawScene reads it
                // without a range check.
                m_TextureIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets color components
        /// </summary>
        public int Color
        {
            get
            {
                return m_Color;
            }
            set
            {
                m_Color = value;
            }
        }

        /// <summary>
        /// Gets or sets linked object
        /// </summary>
        public object LinkedObject
        {
            get
            {
                return m_LinkedObject;
            }
            set
            {
                m_LinkedObject = value;
            }
        }
    }
}
