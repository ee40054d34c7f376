using System;

namespace ZenriRel.Math
{
	/// <summary> a 3d vector (a point or a direction) </summary>
	public class Vector3
	{
		#region Constructors

		/// <summary> constructor: makes a 3 vector of Zeros</summary>
		public Vector3()
		{
			x = y = z = 0.0f;
		}

		/// <summary> constructor: makes a 3d vector out of x,y and z part</summary>
		/// <param name="newx">the x part</param>
		/// <param name="newy">the y part</param>
		/// <param name="newz">the z part</param>
		public Vector3(float newx, float newy, float newz)
		{
			x = newx;
			y = newy;
			z = newz;
		}

		/// <summary> constructor: makes a 3d vector out of a 3d vector (copy constructor)</summary>
		/// <param name="v">a 3d Vector</param>
		public Vector3(Vector3 v)
		{
			loadFromVector3(v);
		}
		#endregion

		/// <summary> copies the parts of another 3d vector </summary>
		/// <param name="v">the 3d vector</param>
		public void loadFromVector3(Vector3 v)
		{
			x = v.x;
			y = v.y;
			z = v.z;
		}

		/// <summary> the length of the vector</summary>
		public float length
		{
			get { return Utilities.fsqrtf(sqrLength); }
		}

		/// <summary> the squared length of the vector (no square root)</summary>
		public float sqrLength
		{
			get { return x * x + y * y + z * z; }
		}

		/// <summary> scales the vector to length 1; a zero vector gives NaN parts</summary>
		public void normalize()
		{
			float len = length;
			x /= len;
			y /= len;
			z /= len;
		}

		/// <summary> puts the 3d vector into a float[3]</summary>
		/// <returns>the array</returns>
		public float[] toFloatArray()
		{
			return new float[] { x, y, z };
		}

		/// <summary> turns the vector into a vector of the sound engine</summary>
		/// <returns>the sound vector</returns>
		public FMOD.VECTOR toFmodVector()
		{
			FMOD.VECTOR retVal = new FMOD.VECTOR();
			retVal.x = x;
			retVal.y = y;
			retVal.z = z;
			return retVal;
		}

		/// <summary> the cross product v1 x v2 (right handed)</summary>
		/// <param name="v1">the first vector</param>
		/// <param name="v2">the second vector</param>
		/// <returns>a vector normal to both</returns>
		public static Vector3 crossProduct(Vector3 v1, Vector3 v2)
		{
			return new Vector3(v1.y * v2.z - v1.z * v2.y,
				v1.z * v2.x - v1.x * v2.z,
				v1.x * v2.y - v1.y * v2.x);
		}

		#region Operator overloads

		/// <summary> adds two 3d vectors</summary>
		public static Vector3 operator +(Vector3 v1, Vector3 v2)
		{
			return new Vector3(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
		}

		/// <summary> subtracts two 3d vectors</summary>
		public static Vector3 operator -(Vector3 v1, Vector3 v2)
		{
			return new Vector3(v1.x - v2.x, v1.y - v2.y, v1.z - v2.z);
		}

		/// <summary> the opposite vector</summary>
		public static Vector3 operator -(Vector3 v)
		{
			return new Vector3(-v.x, -v.y, -v.z);
		}

		/// <summary> the dot product of two 3d vectors</summary>
		/// <returns>the scalar product</returns>
		public static float operator *(Vector3 v1, Vector3 v2)
		{
			return v1.x * v2.x + v1.y * v2.y + v1.z * v2.z;
		}

		/// <summary> multiplys a 3d vector with a scalar</summary>
		public static Vector3 operator *(Vector3 v, float s)
		{
			return new Vector3(v.x * s, v.y * s, v.z * s);
		}

		/// <summary> multiplys a scalar with a 3d vector</summary>
		public static Vector3 operator *(float s, Vector3 v)
		{
			return v * s;
		}

		/// <summary> multiplys a 3d vector with a double scalar (taken as float)</summary>
		public static Vector3 operator *(Vector3 v, double s)
		{
			return v * (float)s;
		}

		/// <summary> divides a 3d vector by a scalar</summary>
		public static Vector3 operator /(Vector3 v, float s)
		{
			return new Vector3(v.x / s, v.y / s, v.z / s);
		}
		#endregion Operator Overloads

		/// <summary> the parts of the 3d vector</summary>
		public float x, y, z;
	}
}
