using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace LANREVO.Scene
{
	public class Camera
	{
		private Vector3 m_Position;
		private Vector3 m_Target;
		private Vector3 m_Up;
		private Vector3 m_Right;
				
		private float m_FOV;
		private float m_Width;
		private float m_Height;
		private float m_Near;
		private float m_Far;

		private Vector3 m_ChaseTarget;

		public Camera()
		{
			m_Position = new Vector3();
			m_Target = new Vector3( 0, 0, 1 );
			m_Up = new Vector3(0, 1, 0 );
			m_Right = new Vector3( 1, 0, 0 );

			// A 45-degree field of view; the default 640/480 gives an aspect ratio of about 1.33.
			m_FOV = (float)Math.PI / 4.0f;
			m_Width = 640;		
			m_Height = 480;			
			m_Near = 1;
			m_Far = 1000;

			m_ChaseTarget = new Vector3(0,0,1 );
		}
		/// <summary>
		/// This constructor leaves the field of view, width, height and planes at zero, so
		/// Projection divides 0 by 0 until they are set.
		/// </summary>
		public Camera(Vector3 posVec, Vector3 tarVec, Vector3 upVec )
		{
			m_Position = posVec;
			m_Target = tarVec;
			m_Up = upVec;
			m_ChaseTarget = tarVec;
		}
		public Matrix Transform
		{
			get{ return Matrix.LookAtLH( m_Position, m_Target, m_Up );	}
		}
		public Matrix Projection
		{
			get{ return Matrix.PerspectiveFovLH( m_FOV, m_Width / m_Height, m_Near, m_Far); }
		}

		public float FOV
		{
			get{ return m_FOV; }
			set{ m_FOV = value; }
		}
		public float Width
		{
			get{ return m_Width; }
			set{ m_Width = value; }
		}
		public float Height
		{
			get { return m_Height; }
			set{ m_Height = value; }
		}
		public float NearPlane
		{
			get{ return m_Near; }
			set{ m_Near = value; }
		}
		public float FarPlane
		{
			get{ return m_Far; }
			set {m_Far = value; }
		}
		public Vector3 Position
		{	
			get{ return m_Position;
			}
			set
			{
				m_Position = value;
			}
		}
		public Vector3 Direction
		{
			set
			{
				// set the look-at position, maintaining the radius
				Vector3 temp = value;
				temp.Normalize();

				// scale by original camera-target distance
				temp.Scale( (m_Target - m_Position).Length() );

				m_Target = m_Position + temp;
				m_ChaseTarget = m_Target;

				// Right is rebuilt first from the old Up and the new direction, and Up is then
				// rebuilt from that Right; swapping the order would use a stale Right.
				RecalculateRightVector();
				RecalculateUpVector();
			}
			get
			{
				// the look-at position minus the camera position return the 
				// normalized direction vector
				Vector3 dir = m_Target - m_Position;
				dir.Normalize();
				return dir;
			}
		}		
		public Vector3 Target
		{
			get{ return m_Target;
			}
			set
			{
				m_Target = value;
				m_ChaseTarget = value;

				// As in Direction, Right is rebuilt first from Up, so a zero Right cannot collapse
				// the basis.
				RecalculateRightVector();
				RecalculateUpVector();
			}
		}	
		public Vector3 ChaseTarget
		{
			set
			{
				m_ChaseTarget = value;
				//camera chases target - focuses		
			}
		}
		/// <summary>
		/// Moves the position along the target-to-camera line and leaves the target where it is. If
		/// the position equals the target, the direction is zero.
		/// </summary>
		public float Radius
		{
			get	{ return (m_Target - m_Position).Length(); }
			set
			{
				//distance remains constant in this,
				// so we push/pull elsewhere

				Vector3 temp = m_Position - m_Target;	//points to us
				temp.Normalize();				//turn into direction

				//scale by radius
				temp.Scale( value );
				
				m_Position = m_Target + ( temp );
			}
		}
		public Vector3 Up
		{
			get{	return m_Up;
			}
			set
			{
				m_Up = value;
				m_Up.Normalize();

				RecalculateRightVector();
			}
		}

		public Vector3 Right
		{
			get
			{
				return m_Right;
			}
			set
			{
				m_Right = value;
				m_Right.Normalize();

				RecalculateUpVector();
			}
		}
	
		public void Update(float timeDiff)
		{
			// The test measures the distance from the position, not from the target, to the chase
			// target, so both move by (ChaseTarget - Target) * timeDiff each update. A timeDiff of
			// 1 closes the whole gap in one call.
			if( (m_Position - m_ChaseTarget).Length() > .5F )
			{
				Vector3 diff = (m_ChaseTarget - m_Target);
				m_Target += diff * timeDiff;
				m_Position += diff * timeDiff;

				RecalculateRightVector();
				RecalculateUpVector();
			}		
		}

		
		/* Radius-Constant methods */
		//the methods don't really change the radius.
		public void Push(float step)
		{
			// Both points move by one unit along the view direction, so the radius is kept. The
			// step argument is not used.
			Vector3 dir = this.Direction;
			m_Target += dir;
			m_Position += dir;

			m_ChaseTarget = m_Target;
		}
		public void Pull(float step)
		{
			Vector3 dir = this.Direction;
			m_Target -= dir;
			m_Position -= dir;
			
			m_ChaseTarget = m_Target;
		}
		public void StrafeLeft(float step)	//from Camera's coordinate system
		{
			// Moves by one whole Right vector. The step argument is not used.
			m_Target -= m_Right;
			m_Position -= m_Right;

			m_ChaseTarget = m_Target;
		}
		public void StrafeRight(float step)	//from Camera's coordinate system
		{
			m_Target += m_Right;
			m_Position += m_Right;

			m_ChaseTarget = m_Target;
			
		}
		public void TurnFocusedHorizontal(float angle)
		{
			//rotate right AND direction vector based on UP
			Matrix rot = Matrix.RotationAxis(m_Up, angle);
			m_Right.TransformCoordinate(rot);

			//neither the Look-At target NOR the up vector change in this scenario,
			//and we dont care about recalculating up/right since the look-at stays in place

			//But we do overwrite the position...
			Vector3 temp = m_Target - m_Position;
			temp.TransformCoordinate(rot);
			
			m_Position = m_Target - temp;
		}
		public void TurnFocusedVertical(float angle)
		{
			Matrix rot = Matrix.RotationAxis(m_Right, angle);
			m_Up.TransformCoordinate(rot);

			Vector3 temp = m_Target - m_Position;
			temp.TransformCoordinate(rot);
			
			m_Position = m_Target - temp;
		}
		
		public void TurnHorizontal(float angle)
		{
			Matrix rot = Matrix.RotationAxis(m_Up, angle);
			m_Right.TransformCoordinate( rot );
			
			// The target swings around the fixed position, so the camera turns in place. The chase
			// target follows so Update does not pull it back.
			Vector3 temp = m_Target - m_Position;
			temp.TransformCoordinate(rot);
			m_Target = m_Position + temp;
			
			m_ChaseTarget = m_Target;
		}
		public void TurnVertical(float angle)
		{
			Matrix rot = Matrix.RotationAxis(m_Right, angle);
			
			m_Up.TransformCoordinate( rot );

			
			Vector3 temp = m_Target - m_Position;
			temp.TransformCoordinate(rot);
			m_Target = m_Position + temp;
			
			m_ChaseTarget = m_Target;
		}
		private void RecalculateRightVector()
		{
			Vector3 dir = ( m_Target - m_Position );
			dir.Normalize();

			m_Right = Vector3.Cross( m_Up, dir );
		}
		private void RecalculateUpVector()
		{
			Vector3 dir = ( m_Target - m_Position );
			dir.Normalize();

			m_Up = Vector3.Cross( dir, m_Right );
		}

	}
}
