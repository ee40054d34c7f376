using System;

namespace ZenriRel.Math
{
	/// <summary> a 2d vector </summary>
	public class Vector2
	{
		/// <summary> constructor: makes a 2d vector out of x and y part</summary>
		/// <param name="newx">the x part</param>
		/// <param name="newy">the y part</param>
		public Vector2(float newx, float newy)
		{
			x = newx;
			y = newy;
		}

		/// <summary> the parts of the 2d vector</summary>
		public float x, y;
	}
}
