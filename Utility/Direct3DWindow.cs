/*
 * A Windows Forms window that owns a Direct3D device. The constructor applies the window settings
 * held in the fields (windowed, 640 by 480, cursor shown, empty name) and then creates the device
 * from the mode at that time. In fullscreen the back buffer gets the stored size and a 16-bit
 * format; in windowed mode, zero size and Unknown format let the device take them from the window.
 * The Fullscreen, CursorShow and ApplicationName setters change the form at once, but the device
 * is not rebuilt when the mode changes. Dispose releases the device together with the form.
 */
using System.Windows.Forms;
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace LANREVO.Utility
{
    public class Direct3DWindow : Form
    {
        private bool        m_Fullscreen;
        private Size        m_Size      = new Size(640, 480);
        private bool        m_CursorShow = true;
        private string      m_ApplicationName = "";
        /// <summary>
        /// Static because SetCursorShow is static. It tracks the cursor state this class last set,
        /// which is shared by every instance.
        /// </summary>
        private static bool m_CursorShown = true;

        private Format      m_Format;
        private PresentParameters m_PresentParams;
        private Device      m_Device;

        public Direct3DWindow()
        {
            // SetupWindow must run first because InitializeD3D reads m_Fullscreen and m_Size.
            SetupWindow(m_Fullscreen, m_CursorShow, m_ApplicationName, m_Size.Width, m_Size.Height);
            this.InitializeD3D();

            //ダイレクトデバイスイベント
            m_Device.DeviceLost += new System.EventHandler(this.OnDeviceLost);
            // Both handlers are empty, so a lost or reset device gets no handling here.
            m_Device.DeviceReset += new System.EventHandler(this.OnDeviceReset);
        }

        /// <summary>
        /// ウィンドウサイズ
        /// </summary>
        public new Size ClientSize
        {
            get { return m_Size; }
            set {
                // In fullscreen, writes are ignored. In windowed mode the size is also kept in
                // m_Size for the back buffer and for returning from fullscreen. Because this
                // property hides the base one with new, code that uses the form through a Form
                // reference bypasses it.
                if (m_Fullscreen == false)
                {
                    base.ClientSize = value;
                    m_Size = value;
                }
            }
        }

        /// <summary>
        /// フルスクリーンモード
        /// </summary>
        public bool Fullscreen
        {
            get { return m_Fullscreen; }
            set {
                // SetFullscreen writes m_Fullscreen again and resizes the form, but the existing
                // device keeps its original presentation settings.
                m_Fullscreen = value;
                SetFullscreen(m_Fullscreen);
            }
        }

        /// <summary>
        /// カーソル表示を行うかどうか
        /// </summary>
        public bool CursorShow
        {
            get { return m_CursorShow; }
            set {
                m_CursorShow = value;
                SetCursorShow(m_CursorShow);
            }
        }

        
        /// <summary>
        /// アプリケーション名
        /// </summary>
        public string ApplicationName
        {
            get { return m_ApplicationName; }
            set {
                m_ApplicationName = value;
                SetApplicationName(m_ApplicationName);
            }
        }

        /// <summary>
        /// ダイレクト3Dデバイス
        /// </summary>
        public Device D3DDevice
        {
            get { return m_Device; }
        }


        /// <summary>
        /// Window設定を行う
        /// </summary>
        public bool SetupWindow( bool fullscreen, bool cursorShow, string appName, int width, int height)
        {
            // The fields are stored before the setters run, so SetFullscreen(false) reapplies this
            // new m_Size.
            m_Fullscreen = fullscreen;
            m_CursorShow = cursorShow;
            m_ApplicationName = appName;
            m_Size = new Size(width, height);    
    
            SetApplicationName(appName);
            BackColor = Color.Black;
            SetCursorShow(cursorShow);
            SetFullscreen(fullscreen);

            return true;
        }

        /// <summary>
        /// フルスクリーンを設定する
        /// </summary>
        private void SetFullscreen(bool fullscreen)
        {
            // The flag is set before resizing so that OnSizeChanged already sees fullscreen and
            // leaves the stored windowed size alone.
            m_Fullscreen = fullscreen;
            if (fullscreen)
            {
                StartPosition = FormStartPosition.CenterScreen;
                FormBorderStyle = FormBorderStyle.None;
                Rectangle rect = Screen.PrimaryScreen.Bounds;
                // Going through base.ClientSize sets the screen size without writing it into
                // m_Size.
                base.ClientSize = rect.Size;
                WindowState = FormWindowState.Maximized;
            }
            else
            {
                StartPosition = FormStartPosition.CenterScreen;
                // Resolves to the hiding property above; m_Fullscreen is already false, so the
                // size is applied and stored.
                ClientSize = m_Size;
                FormBorderStyle = FormBorderStyle.Sizable;
                WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// アプリケーション名をセットする
        /// </summary>
        private void SetApplicationName( string appName )
        {
            Name = appName;
            this.Text = appName;
        }
        
        /// <summary>
        /// カーソルを表示するかをセットする
        /// </summary>
        private static void SetCursorShow(bool cursorShow)
        {            
            // Show and Hide move a display counter, so each is called only when the state changes.
            if (cursorShow == m_CursorShown)
            {
                return;
            }
            // The cached state is updated before the counter call, so a repeated request is
            // skipped.
            m_CursorShown = cursorShow;
            if (cursorShow)
            {
                System.Windows.Forms.Cursor.Show();
            }
            else
            {
                System.Windows.Forms.Cursor.Hide();
            }
        }

        /// <summary>
        /// 16ビットフォーマットデバイスを検索する
        /// </summary>
        public static Format Find16BitMode()
        {
            // Tries R5G6B5 and then X1R5G5B5 on adapter 0 as a hardware fullscreen format, and
            // returns the first one supported; if neither is supported, it returns Format.Unknown.
            foreach (Format fmt in new Format[] { Format.R5G6B5, Format.X1R5G5B5 })
            {
                if (Manager.CheckDeviceType(0, DeviceType.Hardware, fmt, fmt, false))
                {
                    return fmt;
                }
            }

            // failure
            return Format.Unknown;   
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private bool InitializeD3D()
        {
            // This value holds only in windowed mode; fullscreen replaces it with the 16-bit
            // search result.
            m_Format = Format.R8G8B8;
            // The parameters are built once and reused, so later calls change only the windowed
            // and back buffer fields below.
            if (m_PresentParams == null)
            {
                m_PresentParams = new PresentParameters();
                m_PresentParams.EnableAutoDepthStencil = true;
                m_PresentParams.AutoDepthStencilFormat = DepthFormat.D16;
                m_PresentParams.BackBufferCount = 1;
                m_PresentParams.DeviceWindow = this;
                // Immediate presents without waiting for the vertical retrace, and Discard leaves
                // back buffer contents undefined after each present.
                m_PresentParams.PresentationInterval = PresentInterval.Immediate;
                m_PresentParams.SwapEffect = SwapEffect.Discard;
            }

            m_PresentParams.Windowed = !m_Fullscreen;
            if (m_Fullscreen)
            {
                // The fullscreen back buffer uses the stored size, 640 by 480 by default, not the
                // screen bounds set on the form.
                m_PresentParams.BackBufferWidth = m_Size.Width;
                m_PresentParams.BackBufferHeight = m_Size.Height;
                m_Format = Find16BitMode();
                m_PresentParams.BackBufferFormat = m_Format;
            }
            else
            {
                // Zero size and Unknown format make a windowed device take the client area size
                // and the current display format.
                m_PresentParams.BackBufferWidth = 0;
                m_PresentParams.BackBufferHeight = 0;
                m_PresentParams.BackBufferFormat = Format.Unknown;
            }

            // The device is created on adapter 0 with hardware rasterization and software vertex
            // processing, and renders into this form.
            m_Device = new Device(0, DeviceType.Hardware, this, CreateFlags.SoftwareVertexProcessing, m_PresentParams);

            return true;
        }

        /// <summary>
        /// サイズが変更されたとき
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            // Only windowed resizes are recorded, so the stored windowed size survives a
            // fullscreen switch.
            if (m_Fullscreen == false)
            {
                m_Size = base.ClientSize;
            }
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// The device is released with the window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The device is released only on an explicit dispose, before the base form tears down
            // the window it renders into.
            if (disposing && m_Device != null)
            {
                m_Device.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デバイスを失ったとき
        /// </summary>
        protected void OnDeviceLost(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// デバイスをリセットした場合のイベント
        /// </summary>
        protected void OnDeviceReset(object sender, System.EventArgs e) 
        {
        }

       
        /// <summary>
        /// This goes through the hiding ClientSize property, so the designer size is ignored while
        /// fullscreen.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Direct3DWindow
            // 
            this.ClientSize = new Size(284, 264);
            this.Name = "Direct3DWindow";
            this.ResumeLayout(false);
        }
    }


}
