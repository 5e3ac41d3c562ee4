using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using LANREVO.Scene;
using LANREVO.Combat;

namespace LANREVO.Scene
{
    /// <summary>
    /// Represents a scene.
    /// </summary>
    public class SceneManager
    {
        // Variables
        private Microsoft.DirectX.Direct3D.Device m_Device;
        private Camera m_Camera;

        // textures and sprites
        private System.Collections.Generic.List<Microsoft.DirectX.Direct3D.Texture> m_Textures;
        /// <summary>
        /// These lists run parallel to m_Textures. The entry at a texture's index holds that
        /// image's pixel size.
        /// </summary>
        private System.Collections.Generic.List<int> m_TextureWidths;
        private System.Collections.Generic.List<int> m_TextureHeights;
        private System.Collections.Generic.List<Billboard> m_Billboards;
        /// <summary>
        /// Last ID handed out. IDs start at 1, rise by one per billboard and are not reused after
        /// removal. A billboard's list position changes on every DrawScene, so callers must keep
        /// the ID, not the position.
        /// </summary>
        private int m_BillboardID;

        // colors
        private Color m_BackgroundColor;
        private Color m_TransparentColor;

        // font manager
        private FontManager m_FontManager;

        /// <summary>
        /// Initializes the scene.
        /// </summary>
        /// <param name="direct3D">An initialized Direct3D device.</param>
        public SceneManager(Device direct3D)
        {
            // Set default variables
            m_Device = direct3D;
            m_Camera = new Camera();
            m_Textures = new System.Collections.Generic.List<Microsoft.DirectX.Direct3D.Texture>();
            m_TextureWidths = new System.Collections.Generic.List<int>();
            m_TextureHeights = new System.Collections.Generic.List<int>();
            m_Billboards = new System.Collections.Generic.List<Billboard>();
            m_BillboardID = 0;

            // Set default background to black
            m_BackgroundColor = System.Drawing.Color.Black;

            // Set default transparent color to fuchsia
            TransparentColor = System.Drawing.Color.Fuchsia;

            // Initialize Font Manager
            m_FontManager = new FontManager(m_Device, "Sans Serif", false, false, 18);
            
            // Set other render state variables
            m_Device.RenderState.Lighting = false; // Turn describes whether polygons should be illuminated based on how they face light sources in the scene.
        }

        // --- PROPERTIES

        /// <summary>
        /// Gets/sets the font manager.
        /// </summary>
        public FontManager Text
        {
            get { return m_FontManager; }
            set { m_FontManager = value; }
        }

        /// <summary>
		/// Sets/gets colour to clear device to.
		/// </summary>
		public Color BackgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; }
        }

        /// <summary>
		/// Sets/gets transparent color.
		/// </summary>
		public Color TransparentColor
        {
            get { return m_TransparentColor; }
            set { m_TransparentColor = value; }
        }

        /// <summary>
        /// Gets/sets the scene camera.
        /// </summary>
        public Camera SceneCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        /// <summary>
        /// Gets/sets lighting on or off.
        /// </summary>
        public bool Lighting
        {
            get { return m_Device.RenderState.Lighting; }
            set { m_Device.RenderState.Lighting = value; }
        }        
        
        /// <summary>
        /// Gets/sets Wireframe rendering.
        /// </summary>
        public bool Wireframe
        {
            // True only in wireframe mode; any other fill mode reads as false.
            get { return m_Device.RenderState.FillMode == FillMode.WireFrame; }
            set
            {
                if (value) m_Device.RenderState.FillMode = FillMode.WireFrame;
                else m_Device.RenderState.FillMode = FillMode.Solid;
            }
        }
        
        public void Update(float timeDiff) {
            m_Camera.Update(timeDiff);
        }

        /// <summary>
        /// Creates a texture based on filename.
        /// </summary>
        /// <param name="filename">The full path to the texture.</param>
        /// <returns>The index of the texture if success, -1 if failed.</returns>
        public int AddTexture(string filename)
        {
            if (System.IO.File.Exists(filename))
            {                
				ImageInformation ii = TextureLoader.ImageInformationFromFile(filename);
				m_TextureWidths.Add(ii.Width);
				m_TextureHeights.Add(ii.Height);
                // Width and height 0 take the size from the file. Pixels matching TransparentColor
                // become fully transparent. The key is read at load time, so changing
                // TransparentColor later only affects textures loaded after the change. The managed
                // pool keeps a copy, so the textures outlive a reset of the device.
                m_Textures.Add(TextureLoader.FromFile(m_Device, filename, 0, 0, 0, 0, Format.Unknown, Pool.Managed, Filter.None, Filter.None, this.TransparentColor.ToArgb()));
                // The returned index addresses m_Textures, m_TextureWidths and m_TextureHeights
                // alike, so the three lists must always grow together. A missing file gives -1 and
                // adds to none of them.
                return m_Textures.Count - 1;
            }
            return -1;
        }
		public int GetWidth(int textureIndex) {
			return m_TextureWidths[textureIndex];
        }
        public int GetHeight(int textureIndex) {
            return m_TextureHeights[textureIndex];
        }

        /// <summary>
        /// Adds a new sprite.
        /// </summary>
        /// <param name="pos">The position of the sprite.</param>
        /// <param name="size">The size of the sprite.</param>
        /// <param name="textureIndex">The texture index to the material.</param>
        /// <returns>The ID of the billboard.</returns>
        public int AddBillboard(Vector3 pos, float size, int textureIndex)
        {
            return AddBillboard(pos, size, textureIndex, Color.White);
        }

        /// <summary>
        /// Adds a new sprite.
        /// </summary>
        /// <param name="pos">The position of the sprite.</param>
        /// <param name="size">The size of the sprite.</param>
        /// <param name="textureIndex">The texture index to the material.</param>
        /// <param name="color">The color of the sprite.</param>
        /// <returns>The ID of the billboard.</returns>
        public int AddBillboard(Vector3 pos, float size, int textureIndex, Color color)
        {
            // The counter goes up before use, so the first ID is 1 and 0 is never issued.
            m_BillboardID++;
            m_Billboards.Add(new Billboard(m_BillboardID, pos, size, textureIndex, color.ToArgb()));            
            return m_BillboardID;
        }

        public int AddBillboard(Vector3 pos, float size, int textureIndex, Color color, object linkedObject)
        {
            m_BillboardID++;
            m_Billboards.Add(new Billboard(m_BillboardID, pos, size, textureIndex, color.ToArgb(), linkedObject));
            return m_BillboardID;
        }
		
		public int AddBillboard(Vector3 pos, float width, float height, int textureIndex, Color color, object linkedObject)
        {
            m_BillboardID++;
            m_Billboards.Add(new Billboard(m_BillboardID, pos, width, height, textureIndex, color.ToArgb(), linkedObject));
            return m_BillboardID;
        }

        /// <summary>
        /// Gets a billboard by its ID.
        /// </summary>
        /// <param name="id">The ID of the billboard to return.</param>
        /// <returns>The specified billboard object, or null if not found.</returns>
        public Billboard GetBillboard(int id)
        {
            // Linear search by ID; cost grows with the number of billboards.
            int c = m_Billboards.Count;
            for (int i = 0; i < c; i++)
                if (m_Billboards[i].ID == id)
                    return m_Billboards[i];
            return null;
        }

        /// <summary>
        /// Removes a billboard from the scene by its ID.
        /// </summary>
        /// <param name="id">The ID of the billboard to remove.</param>
        /// <returns>True if the specified billboard was removed, or false if not found.</returns>
        public bool RemoveBillboard(int id)
        {
            int c = m_Billboards.Count;
            for (int i = 0; i < c; i++)
                if (m_Billboards[i].ID == id)
                {
                    // Returns right after RemoveAt, so the shifted list and the stale count c are
                    // never used again.
                    m_Billboards.RemoveAt(i);
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Raycasts a ray from the camera and returns any billboards that it hits.
        /// </summary>
        /// <param name="rayDirection">Direction of ray to cast.</param>
        /// <returns>The closest Billboard that it intersects.</returns>
        public Billboard Raycast(Vector3 rayDirection)
        {
            int c = m_Billboards.Count;
            Vector3 u = new Vector3(), v = new Vector3(), hit = new Vector3();
            // smallestDistance starts at -1, meaning no hit so far. closestTarget is only read after
            // a hit has set it.
            float distance = 0, smallestDistance = -1;
            int closestTarget = -1;
            for (int i = 0; i < c; i++)
            {
                if (!m_Billboards[i].Hidden)
                {
                    // Raycast Billboard as Rectangle
                    Vector3[] rect = new Vector3[4];
                    float w = m_Billboards[i].Width / 2;
                    float h = m_Billboards[i].Height / 2;
                    // The hit test uses the same camera-facing rectangle as DrawScene, so picking
                    // matches what is on screen.
                    rect[0] = m_Billboards[i].Position - ((m_Camera.Right) * w) - ((m_Camera.Up) * h);
                    rect[1] = m_Billboards[i].Position - ((m_Camera.Right) * w) + ((m_Camera.Up) * h);
                    rect[2] = m_Billboards[i].Position + ((m_Camera.Right) * w) - ((m_Camera.Up) * h);
                    rect[3] = m_Billboards[i].Position + ((m_Camera.Right) * w) + ((m_Camera.Up) * h);
                    // The rectangle is split into triangles (0,1,2) and (1,2,3), the same two
                    // triangles the strip draws. The second is tested only when the first misses.
                    if (MathUtils.Intersection.RayTriangle(rect[0], rect[1], rect[2], m_Camera.Position, rayDirection, ref u, ref v, ref distance, ref hit))
                    {
                        if (smallestDistance < 0 || distance < smallestDistance)
                        {
                            smallestDistance = distance;
                            closestTarget = i;
                        }
                    }
                    else if (MathUtils.Intersection.RayTriangle(rect[1], rect[2], rect[3], m_Camera.Position, rayDirection, ref u, ref v, ref distance, ref hit))
                    {
                        if (smallestDistance < 0 || distance < smallestDistance)
                        {
                            smallestDistance = distance;
                            closestTarget = i;
                        }
                    }
                }
            }
            // Only a hit at a positive distance returns a billboard. With no hit, smallestDistance
            // is still -1 and null is returned.
            if (smallestDistance > 0) 
                return m_Billboards[closestTarget];
            return null;
        }

        /// <summary>
        /// Renders the scene.
        /// </summary>
        /// <returns>True if completed, false if failure.</returns>
        public bool DrawScene()
        {
            // Depth is cleared to 1.0, the farthest value, so any drawn sprite passes the depth
            // test.
            m_Device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, m_BackgroundColor.ToArgb(), 1.0f, 0);

            // set up render states
            m_Device.RenderState.CullMode = Cull.None;
            // Alpha blending lets colour-keyed (alpha 0) texels show what lies behind them.
            m_Device.RenderState.AlphaTestEnable = true;
            m_Device.RenderState.AlphaBlendEnable = true;
            m_Device.RenderState.SourceBlend = Blend.SourceAlpha;
            m_Device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            m_Device.RenderState.ZBufferEnable = true;

            // update the matrix from the camera
            m_Device.Transform.Projection = m_Camera.Projection; 
            m_Device.Transform.View = m_Camera.Transform;
            m_Device.Transform.World = Matrix.Identity;
            m_Device.BeginScene();
        
            // draw sprites to the scene
            int c = m_Billboards.Count;
            if (c > 0)
            {                
                m_Device.VertexFormat = CustomVertex.PositionColored.Format;
                m_Device.SetTexture(0, null);
                // This replaces the format set just above. Sprites are drawn with position, colour
                // and texture coordinates.
                m_Device.VertexFormat = CustomVertex.PositionColoredTextured.Format;
                CustomVertex.PositionColoredTextured[] verts = new CustomVertex.PositionColoredTextured[4];

                // Sort by distance (furthest -> closest)
                m_Billboards.Sort((Billboard b1, Billboard b2) =>
                {
                    return (b1.Position - m_Camera.Position).Length().CompareTo((b2.Position - m_Camera.Position).Length());
                });
                m_Billboards.Reverse();

                // Render
                for (int i = 0; i < c; i++)
                {
                    if (!m_Billboards[i].Hidden)
                    {
                        float w = m_Billboards[i].Width / 2;
                        float h = m_Billboards[i].Height / 2;
                        // Texture holds an index returned by AddTexture.
                        m_Device.SetTexture(0, m_Textures[m_Billboards[i].Texture]);

                        // Draw billboard as a plane
                        verts[0].Position = m_Billboards[i].Position - ((m_Camera.Right) * w) - ((m_Camera.Up) * h);
                        // Tv 1 sits at the bottom corners, so the image appears upright.
                        verts[0].Tu = 0; 
                        verts[0].Tv = 1;
                        verts[0].Color = m_Billboards[i].Color;
                        verts[1].Position = m_Billboards[i].Position - ((m_Camera.Right) * w) + ((m_Camera.Up) * h);
                        verts[1].Tu = 0; 
                        verts[1].Tv = 0;
                        verts[1].Color = m_Billboards[i].Color;
                        verts[2].Position = m_Billboards[i].Position + ((m_Camera.Right) * w) - ((m_Camera.Up) * h);
                        verts[2].Tu = 1; 
                        verts[2].Tv = 1;
                        verts[2].Color = m_Billboards[i].Color;
                        verts[3].Position = m_Billboards[i].Position + ((m_Camera.Right) * w) + ((m_Camera.Up) * h);
                        verts[3].Tu = 1; 
                        verts[3].Tv = 0;
                        verts[3].Color = m_Billboards[i].Color;
                        m_Device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, verts);
                    }
                }
            }

            // render font
            if (!m_FontManager.RenderText())
            {
                // The scene is still ended, so the next frame can begin one.
                m_Device.EndScene();
                return false;
            }

            // end the scene since we are done drawing        
            m_Device.EndScene();

            // Pump the pixels onto the screen
            m_Device.Present();
            return true;
        }        
    }
}
