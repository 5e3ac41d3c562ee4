/*
 * Buffers colored text lines and draws them with a Direct3D font on each RenderText call.
 * WriteLine formats a line and appends it, and Clear empties the buffer. Lines stay between
 * renders until Clear is called, so the same text is redrawn every frame. RenderText stacks the
 * lines vertically. When Rect is set, it draws inside Rect with word wrapping and stops once the
 * rectangle is full. When Rect is Empty, it draws from Coordinate with no bounds. UpAndDown
 * decides whether the oldest or the newest line is drawn at the top.
 */
using System;
using System.Collections.Generic;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace LANREVO.Scene
{
    public class FontManager
    {
        /// <summary>
        /// Pairs a line of text with its color; the default is an empty white line.
        /// </summary>
        public class FontString
        {
            public string text;
            public System.Drawing.Color textColor;

            public FontString()
            {
                text = "";
                textColor = System.Drawing.Color.White;
            }

            public FontString(string txt, System.Drawing.Color color)
            {
                text = txt;
                textColor = color;
            }
        }

        private Device  m_Device;
        private Font    m_D3DFont;

        private FontDescription m_FontDesc;
        private System.Drawing.Point m_TextCoordinate;
        private System.Drawing.Rectangle m_TextRect;

        /// <summary>
        /// Filled by WriteLine and emptied only by Clear.
        /// </summary>
        private List<FontString> m_TextLines;

        /// <summary>
        /// True draws lines in the order they were added, oldest at the top. False draws the most
        /// recent line at the top.
        /// </summary>
        private bool m_UpDown = true;

        /// <summary>
        /// 描画座標
        /// </summary>
        public System.Drawing.Point Coordinate
        {
            get { return m_TextCoordinate; }
            set { m_TextCoordinate = value; }
        }

        /// <summary>
        /// テキスト描画範囲
        /// </summary>
        public System.Drawing.Rectangle Rect 
        {
            get { return m_TextRect; }
            set { m_TextRect = value; }
        }

        /// <summary>
        /// 文字の描画方向
        /// </summary>
        public bool UpAndDown
        {
            get { return m_UpDown; }
            set { m_UpDown = value; }
        }        

        /// <summary>
        /// テキスト描画用の文字列をクリアする
        /// </summary>
        public void Clear()
        {
            m_TextLines.Clear();
        }

        /// <summary>
        /// テキスト描画
        /// </summary>
        public void WriteLine( string formatString, System.Drawing.Color textColor, params object[] args)
        {
            // This uses composite formatting, so literal braces in formatString must be doubled,
            // and placeholders need matching args.
            string text = String.Format(formatString, args);
            m_TextLines.Add(new FontString(text, textColor));
        }

        /// <summary>
        /// The default font is Arial, 8 wide and 12 high. Rect starts Empty, so text draws
        /// unbounded from (10, 30) until a rectangle is assigned.
        /// </summary>
        public FontManager(Device direct3d)
        {
            m_Device = direct3d;
            m_FontDesc = new FontDescription();
            m_FontDesc.FaceName         = "Arial";
            m_FontDesc.PitchAndFamily   = Microsoft.DirectX.Direct3D.PitchAndFamily.FixedPitch;
            m_FontDesc.Quality = FontQuality.ClearType;
            m_FontDesc.Weight = FontWeight.Normal;
            m_FontDesc.Width = 8;
            m_FontDesc.Height = 12;
            m_FontDesc.IsItalic = false;
            // The font is built once from the description; changing the description afterwards
            // does not affect drawing.
            m_D3DFont = new Font(m_Device, m_FontDesc);

            m_TextCoordinate = new System.Drawing.Point(10, 30);
            m_TextRect = System.Drawing.Rectangle.Empty;

            m_TextLines = new List<FontString>();
        }

        public FontManager(Device direct3d, string facename, bool bold, bool italic, int size)
        {
            m_Device = direct3d;
            m_FontDesc = new FontDescription();
            m_FontDesc.FaceName = facename;
            m_FontDesc.PitchAndFamily = Microsoft.DirectX.Direct3D.PitchAndFamily.FixedPitch;
            m_FontDesc.Quality = FontQuality.ClearType;
            if (bold == true)
            {
                m_FontDesc.Weight = FontWeight.Bold;
            }
            else
            {
                m_FontDesc.Weight = FontWeight.Normal;
            }
            // Width is two-thirds of the height with integer division: size 12 gives 8, size 20
            // gives 13.
            m_FontDesc.Width = (size * 2) / 3;
            m_FontDesc.Height = size;
            m_FontDesc.IsItalic = italic;
            m_D3DFont = new Font(m_Device, m_FontDesc);

            m_TextCoordinate = new System.Drawing.Point(10, 30);
            m_TextRect = System.Drawing.Rectangle.Empty;

            m_TextLines = new List<FontString>();
        }

        public bool RenderText()
        {
            // Only a rectangle exactly equal to Rectangle.Empty selects unbounded mode. A
            // zero-height rectangle at another position takes the bounded branch and draws
            // nothing, because the first height check breaks.
            if (m_TextRect != System.Drawing.Rectangle.Empty)
            {
                int textHeight = 0;
                // Rectangle is a struct, so changing baseRect below leaves m_TextRect untouched.
                System.Drawing.Rectangle baseRect = m_TextRect;

                if (m_UpDown == true)
                {
                    foreach (FontString fontstring in m_TextLines)
                    {
                        // Once the stacked lines fill the rectangle, the remaining lines are
                        // skipped for this frame.
                        if (m_TextRect.Height - textHeight <= 0)
                        {
                            break;
                        }

                        // Each line gets whatever height is left below the text already drawn.
                        // With WordBreak, DrawText returns the height it actually used, which
                        // covers several rows when a line wraps.
                        baseRect.Y = m_TextRect.Y + textHeight;
                        baseRect.Height = m_TextRect.Height - textHeight;
                        textHeight += m_D3DFont.DrawText(null, fontstring.text, baseRect, DrawTextFormat.WordBreak, fontstring.textColor);
                        // The gap between lines is a tenth of the font height, using integer
                        // division: height 12 gives 1, and any height below 10 gives no gap.
                        textHeight += m_D3DFont.Description.Height / 10;
                    }
                }
                else
                {
                    // Walks the list backwards so the last-added line is drawn first, at the top.
                    for (int i = m_TextLines.Count - 1; i >= 0; i--)
                    {
                        FontString fontstring = m_TextLines[i];
                        if (m_TextRect.Height - textHeight <= 0)
                        {
                            break;
                        }

                        baseRect.Y = m_TextRect.Y + textHeight;
                        baseRect.Height = m_TextRect.Height - textHeight;
                        textHeight += m_D3DFont.DrawText(null, fontstring.text, baseRect, DrawTextFormat.WordBreak, fontstring.textColor);
                        textHeight += m_D3DFont.Description.Height / 10;
                    }
                }                
            }
            else
            {
                // There is no height limit in this mode, so lines can run past the bottom of the
                // window.
                int textHeight = 0;
                if (m_UpDown == true)
                {
                    foreach (FontString fontString in m_TextLines)
                    {
                        textHeight += m_D3DFont.DrawText(null, fontString.text, m_TextCoordinate.X, m_TextCoordinate.Y + textHeight,
                            fontString.textColor);
                        textHeight += m_D3DFont.Description.Height / 10;
                    }
                }
                else
                {
                    for (int i = m_TextLines.Count - 1; i >= 0; i--)
                    {
                        FontString fontstring = m_TextLines[i];
                        textHeight += m_D3DFont.DrawText(null, fontstring.text, m_TextCoordinate.X, m_TextCoordinate.Y + textHeight, fontstring.textColor);
                        textHeight += m_D3DFont.Description.Height / 10;
                    }
                }
            }
            // Returns true on every path.
            return true;
        }
    }
}
