using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;

namespace LANREVO.Utility
{
	public class Direct3DWindow : Form
	{
		private bool m_Fullscreen;
		private Size m_Size = new Size(640, 480);
		private bool m_CursorShow = true;
		private string m_ApplicationName = "";
		private static bool m_CursorShown = true;
		private Format m_Format;
		
		private PresentParameters m_PresentParams;
		private Device m_Device;
		
		public Direct3DWindow()
		{
			// The constructor passes the field defaults here, so the window starts windowed with
			// the cursor shown at 640x480 and an empty title.
			this.SetupWindow(m_Fullscreen, m_CursorShow,
				m_ApplicationName, m_Size.Width, m_Size.Height);
			// The device is created only after the window settings, because InitializeD3D reads
			// m_Fullscreen and m_Size to fill the presentation parameters.
			this.InitializeD3D();

			m_Device.DeviceLost += new EventHandler(this.OnDeviceLost);
			m_Device.DeviceReset += new EventHandler(this.OnDeviceReset);
		}

		
		/// <summary>
		/// This hides Form.ClientSize. While fullscreen, a set is ignored, so the stored windowed
		/// size survives and is restored on leaving fullscreen.
		/// </summary>
		public Size ClientSize
		{
			set
			{
				if(!m_Fullscreen)
				{
					base.ClientSize = value;
					m_Size = value;
				}
			}
			get
			{
				return m_Size;
			}
		}
		public bool Fullscreen
		{	
			set
			{
				m_Fullscreen = value;
				SetFullscreen(m_Fullscreen);
			}
			get
			{
				return m_Fullscreen;
			}
		}
		public bool CursorShow
		{
			set
			{
				m_CursorShow = value;
				SetCursorShow(m_CursorShow);
			}
			get 
			{
				return m_CursorShow;
			}
		}
		public string ApplicationName
		{	
			set
			{
				m_ApplicationName = value;
				SetApplicationName(m_ApplicationName);
			}
			get
			{
				return m_ApplicationName;
			}
		}
		public Device D3DDevice
		{
			get 
			{
				return m_Device;
			}
		}


		public bool SetupWindow(bool fullscreen, bool cursorShow, string appName,  
			int width, int height)
		{
			m_Fullscreen = fullscreen;
			m_CursorShow = cursorShow;
			m_ApplicationName = appName;
			m_Size = new Size(width, height);

			SetApplicationName(appName);
			
			// this makes the clean up process a lot easier
			this.BackColor = Color.Black;
			
			SetCursorShow(cursorShow);
			
			SetFullscreen(fullscreen);

			return true;
		}


		private void SetFullscreen(bool fullscreen)
		{		
			m_Fullscreen = fullscreen;

			if(fullscreen)
			{
				this.StartPosition = FormStartPosition.CenterScreen;
				this.FormBorderStyle = FormBorderStyle.None;
				// The client area is sized to the whole primary screen, through base so the
				// windowed size kept in m_Size is not overwritten.
				Rectangle ScreenBound =
					Screen.PrimaryScreen.Bounds;
				base.ClientSize = ScreenBound.Size;
				this.WindowState = FormWindowState.Maximized;
			}
			else
			{
				this.StartPosition = FormStartPosition.CenterScreen;
				// Goes through the hiding property, which stores m_Size back and applies it
				// because m_Fullscreen is already false here.
				this.ClientSize = m_Size;
			
				this.FormBorderStyle = FormBorderStyle.Sizable;
				this.WindowState = FormWindowState.Normal;
			}
		}
		//Finds the 16-bit pixel format that the device supports
		public static Format Find16BitMode()
		{
			// Tried in order, so R5G6B5 wins when both formats are supported.
			Format[] testFormats = new Format[]{Format.R5G6B5, Format.X1R5G5B5};
			Format retFormat = Format.Unknown;
	
			DeviceType hardware = DeviceType.Hardware;
			//Take the first of the 16-bit formats that the hardware device
			//supports; if none is supported, the format stays unknown
			foreach( Format fmt in testFormats )
			{
				if(Manager.CheckDeviceType( 
					0,
					hardware,
					fmt,//R5G6B5 or X1R5G5B5
					fmt,
					false //no windowed mode for 16-bit exclusive fullscreen
					))
				{	
					retFormat = fmt;
					break;
				}
			}
			return retFormat;
		}
		
		private void SetApplicationName(string appName) 
		{
			this.Name = appName;
			this.Text = appName;
		}



		private static void SetCursorShow(bool cursorShow)
		{
			// Show and Hide move a display counter, so each is called only when the state changes.
			if(cursorShow == m_CursorShown)
				return;
			m_CursorShown = cursorShow;
			if(cursorShow)
			{
				Cursor.Show();
			}
			else
			{
				Cursor.Hide();
			}
		}



		private bool InitializeD3D()
		{
			m_Format = Format.R8G8B8;		//24-bit

			//create our device from the presentation parameters
			
			if(m_PresentParams == null)
			{
				m_PresentParams = new PresentParameters();//new present parameters

				m_PresentParams.EnableAutoDepthStencil = true;
				m_PresentParams.AutoDepthStencilFormat = DepthFormat.D16;
				m_PresentParams.BackBufferCount = 1;
				m_PresentParams.DeviceWindow = this; //Windows.Forms.Panel or Form
				m_PresentParams.PresentationInterval = 
					PresentInterval.Immediate;
				m_PresentParams.SwapEffect = SwapEffect.Discard;
			}
			
			// Windowed mode needs a zero back buffer size and an unknown format so Direct3D takes
			// them from the window and the desktop.
			m_PresentParams.Windowed = !m_Fullscreen;

			if(m_Fullscreen)
			{
				m_PresentParams.BackBufferWidth  = m_Size.Width;
				m_PresentParams.BackBufferHeight = m_Size.Height;
				
				// If neither 16-bit format is supported, the back buffer format becomes
				// Format.Unknown.
				m_Format = Find16BitMode();
				m_PresentParams.BackBufferFormat = m_Format;
			}
			else
			{
				m_PresentParams.BackBufferWidth = 0;
				m_PresentParams.BackBufferHeight = 0;
				m_PresentParams.BackBufferFormat = Format.Unknown;	//use the
				//current desktop's format for windowed mode
			}
			
			//create the device
			m_Device = new Device(0, DeviceType.Hardware, this,
				CreateFlags.SoftwareVertexProcessing,
				new PresentParameters[]{m_PresentParams});

			
			return true;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			if(!m_Fullscreen)
			{
				// Records the client area, the same kind of value that ClientSize stores.
				m_Size = base.ClientSize;
			}
			base.OnSizeChanged(e);
		}
		protected override void Dispose(bool disposing)
		{
			// The device is released with the window.
			if(disposing && m_Device != null)
				m_Device.Dispose();
			base.Dispose(disposing);
		}
		protected void OnDeviceLost(object sender, EventArgs e)
		{
		}
		protected void OnDeviceReset(object sender, EventArgs e)
		{

		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Direct3DWindow
			// 
			this.ClientSize = new System.Drawing.Size(284, 264);
			this.Name = "Direct3DWindow";
			this.ResumeLayout(false);

		}
	}
}
