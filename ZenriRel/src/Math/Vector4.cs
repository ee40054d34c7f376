using System;

namespace ZenriRel.Math
{
	/// <summary> to make a Vector 3 to a homogenous 4d vector (if you dont know what this means - dont care - its how open GL works) </summary>
	
	public class Vector4
	{
		#region Constructors

		/// <summary> constructor:makes a 4 vector of Zeros</summary>
		public Vector4()
		{
			// Despite the summary, w is 1 here, which makes the default vector the homogeneous
			// origin.
			x = y = z =0.0f; 
			w = 1.0f;
		}
		/// <summary> constructor: makes a 4d vector out of x,y and z part -> w is "set to 1"
		/// 
		/// </summary>
		/// <param name="newx">the x part</param>
		/// <param name="newy">the y part</param>
		/// <param name="newz">the z part</param>
		public Vector4(float newx, float newy, float newz)
		{
			x = newx;
			y = newy;
			z = newz;
			w = 1.0f;
		}
		/// <summary> constructor: makes a 4d vector out of a 3d vector. w is set 1</summary>
		/// <param name="v">the 3d vector</param>
		public Vector4(Vector3 v)
		{
			loadFromVector3(v);
		}
		
		/// <summary> constructor: makes a 4d vector out of 3 floats and a 4th part - like x,y,z,w</summary>
		/// <param name="v">a 3d vector</param>
		/// <param name="m_w">the 4th float</param>
		public Vector4(Vector3 v, float m_w)
		{
			this.x = v.x;
			this.y = v.y;
			this.z = v.z;
			this.w = m_w;
		}
		
		/// <summary> constructor: makes a 4d vector out of a 4d vector (copy constructor)</summary>
		/// <param name="v">a 4d Vector</param>
		public Vector4(Vector4 v)
		{
			this.loadFromVector4(v);
		}

		/// <summary>
		/// Unlike the three-float constructor, this one takes w as given instead of forcing it to
		/// 1.
		/// </summary>
		public Vector4(float newx, float newy, float newz, float neww)
		{
			x = newx;
			y = newy;
			z = newz;
			w = neww;
		}
		#endregion

		/// <summary> turnes a 2d vector into a 4d vector </summary>
		/// <param name="v">the 2d vector</param>
		public void  loadFromVector2(Vector2 v)
		{
			x = v.x;
			y = v.y;
			z = 0.0f;
			w = 1.0f;
		}
		
		/// <summary> turnes a 3d vector into a 4d vector </summary>
		/// <param name="v">the 3d vector</param>
		public void  loadFromVector3(Vector3 v)
		{
			x = v.x;
			y = v.y;
			z = v.z;
			w = 1.0f;
		}
		
		/// <summary> turnes a 4d vector into a 4d vector </summary>
		/// <param name="v">a 4d Vector</param>
		public void  loadFromVector4(Vector4 v)
		{
			x = v.x;
			y = v.y;
			z = v.z;
			w = v.w;
		}

		/// <summary> turns a 4d vector into a 3d vector </summary>
		/// <returns> the 3d vector</returns>
		public Vector3 toVector3()
		{
			// Drops w without dividing by it, so this is only the plain point when w is 1.
			Vector3 retVal = new Vector3(x, y, z);
			return retVal;
		}

		/// <summary> puts the 4d vector into a float[4]</summary>
		/// <returns>the array</returns>
		public float[] toFloatArray()
		{
			float[] retVal = new float[4];
			retVal[0] = x;
			retVal[1] = y;
			retVal[2] = z;
			retVal[3] = w;
			
			return retVal;
		}
		
		#region Operator overloads
		
		/// <summary> adds two 4d vectors</summary>
		/// <param name="v1">the first vector</param>
		/// <param name="v2">the second vector</param>
		/// <returns>the sum vector</returns>
        public static Vector4 operator +(Vector4 v1, Vector4 v2)
		{
			// All four parts are added, w included; two points with w = 1 give w = 2.
			Vector4 retVal = new Vector4(v1.x + v2.x,
				v1.y + v2.y,
				v1.z + v2.z,
				v1.w + v2.w);
			return retVal;
		}
		
		/// <summary> subtracts to 4d vectors</summary>
		/// <param name="v1">the first vector</param>
		/// <param name="v2">the second vector</param>
		/// <returns>the difference vector</returns>
        public static Vector4 operator -(Vector4 v1, Vector4 v2)
		{
            Vector4 retVal = new Vector4(v1.x - v2.x,
				v1.y - v2.y,
				v1.z - v2.z,
				v1.w - v2.w);
			return retVal;
		}
		
		/// <summary> multiplys a 4 vector with a scalar</summary>
		/// <param name="v">the vector</param>
		/// <param name="s">the scalar</param>
		/// <returns>the resultvector</returns>
        public static Vector4 operator *(Vector4 v, float s)
		{
			// w is scaled as well, so scaling a point with w = 1 by 3 gives w = 3.
			Vector4 retVal = new Vector4(v.x * s, v.y * s, v.z * s, v.w * s);
			return retVal;
		}
		#endregion Operator Overloads
		
		/// <summary> translates the Vector into a string</summary>
		/// <returns>the string</returns>
		public override string ToString()
		{
			return "(" + x + "," + y + "," + z + "," + w + ")";
		}
		
		/// <summary> the parts of the 4d vector</summary>
		public float x, y, z, w;
	}
}
