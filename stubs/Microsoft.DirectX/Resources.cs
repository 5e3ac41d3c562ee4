// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): textures and fonts. Image sizes are
// read for real from the files; nothing is uploaded or drawn. It is not Microsoft's library.
using System;
using System.Drawing;
using System.IO;

namespace Microsoft.DirectX.Direct3D
{
    public enum PitchAndFamily { FixedPitch }
    public enum FontQuality { ClearType }
    public enum FontWeight { Normal, Bold }
    public enum DrawTextFormat { WordBreak }

    public struct ImageInformation
    {
        public int Width;
        public int Height;
    }

    public class Texture
    {
    }

    /// <summary>
    /// Only the type of the batching argument that Font.DrawText takes; the game passes null.
    /// </summary>
    public class Sprite
    {
    }

    public static class TextureLoader
    {
        /// <summary>
        /// Reads the pixel size of a PNG or JPEG image, or of a DDS file from its header.
        /// </summary>
        public static ImageInformation ImageInformationFromFile(string srcFile)
        {
            ImageInformation info = new ImageInformation();
            using (FileStream stream = File.OpenRead(srcFile.Replace('\\', Path.DirectorySeparatorChar)))
            {
                byte[] header = new byte[20];
                stream.Read(header, 0, header.Length);
                if (header[0] == 'D' && header[1] == 'D' && header[2] == 'S' && header[3] == ' ')
                {
                    info.Height = BitConverter.ToInt32(header, 12);
                    info.Width = BitConverter.ToInt32(header, 16);
                    return info;
                }
                stream.Position = 0;
                using (Image image = Image.FromStream(stream, false, false))
                {
                    info.Width = image.Width;
                    info.Height = image.Height;
                }
            }
            return info;
        }

        public static Texture FromFile(Device device, string srcFile, int width, int height, int mipLevels, Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
        {
            return new Texture();
        }
    }

    public struct FontDescription
    {
        public string FaceName;
        public PitchAndFamily PitchAndFamily;
        public FontQuality Quality;
        public FontWeight Weight;
        public int Width;
        public int Height;
        public bool IsItalic;
    }

    public class Font
    {
        private FontDescription description;

        public Font(Device device, FontDescription description)
        {
            this.description = description;
        }

        public FontDescription Description { get { return description; } }

        /// <summary>
        /// Draws nothing; returns the height the text takes, its line count times the font's height.
        /// </summary>
        public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
        {
            return text.Split('\n').Length * description.Height;
        }

        public int DrawText(Sprite sprite, string text, int x, int y, Color color)
        {
            return DrawText(sprite, text, Rectangle.Empty, DrawTextFormat.WordBreak, color);
        }
    }
}
