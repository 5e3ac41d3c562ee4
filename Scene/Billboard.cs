/*
 * Data holder for a drawable quad: id, position, width and height, texture index, packed color, an
 * attached object and a hidden flag. The constructors differ only in which of these they set. The
 * single-size constructors copy one value into both width and height. Every field has a public
 * getter and setter with no checks, so any value can be changed after construction.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace LANREVO.Scene
{
    public class Billboard
    {
        private int m_ID;
        private Vector3 m_Position;
        private float m_Width, m_Height;
        private int m_TextureIndex;
        private int m_Color;
        /// <summary>
        /// Held as object so any value can be attached; nothing in this class reads it.
        /// </summary>
        private object m_LinkedObject;
        private bool m_Hidden;

        /// <summary>
        /// Defaults to the origin, a 1 by 1 size, texture 0 and the color below. The linked object
        /// stays null and Hidden stays false through field defaults.
        /// </summary>
        public Billboard(int id)
        {
            m_ID = id;
            m_Position = new Vector3();
            m_Width = m_Height = 1.0f;
            m_TextureIndex = 0;
            m_Color = 0x00FFFFFF;
        }

        /// <summary>
        /// A square billboard with no linked object.
        /// </summary>
        public Billboard(int id, Vector3 pos, float sz, int textureIndex, int color)
        {
            m_ID = id;
            m_Position = pos;
            m_Width = m_Height = sz;
            m_TextureIndex = textureIndex;
            m_Color = color;
        }

        /// <summary>
        /// Same as the square constructor, but it also attaches an object.
        /// </summary>
        public Billboard(int id, Vector3 pos, float sz, int textureIndex, int color, object linkedObj)
        {
            m_ID = id;
            m_Position = pos;
            m_Width = m_Height = sz;
            m_TextureIndex = textureIndex;
            m_Color = color;
            m_LinkedObject = linkedObj;
        }

        /// <summary>
        /// The only constructor that takes width and height separately.
        /// </summary>
        public Billboard(int id, Vector3 pos, float width, float height, int textureIndex, int color, object linkedObj)
        {
            m_ID = id;
            m_Position = pos;
            m_Width = width;
            m_Height = height;
            m_TextureIndex = textureIndex;
            m_Color = color;
            m_LinkedObject = linkedObj;
        }

        /// <summary>
        /// The ID is not checked for uniqueness here and can be reassigned at any time.
        /// </summary>
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public Vector3 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public float Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public float Height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public int Texture
        {
            get { return m_TextureIndex; }
            set { m_TextureIndex = value; }
        }

        public int Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public object LinkedObject
        {
            get { return m_LinkedObject; }
            set { m_LinkedObject = value; }
        }

        /// <summary>
        /// Hidden is only stored; nothing in this class acts on it.
        /// </summary>
        public bool Hidden
        {
            get { return m_Hidden; }
            set { m_Hidden = value; }
        }
    }
}
