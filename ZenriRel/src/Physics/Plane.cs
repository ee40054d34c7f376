using System;
using ZenriRel.Math;

namespace ZenriRel.Physics
{
	/// <summary>
	/// Plane stored as unit normal and distance, with normal dot point equal to the distance for
	/// points on it.
	/// </summary>
	public class Plane
	{
		private Vector3		mNormal;
		private float		mDistance;

		public			Plane(Vector3 m_v1, Vector3 m_v2, Vector3 m_v3)
						{
							Vector3	m_tmp1 = m_v2 - m_v1;
							Vector3	m_tmp2 = m_v3 - m_v1;

							// Winding of the three points sets the normal's side; collinear points
							// give a zero normal.
							mNormal = Vector3.crossProduct(m_tmp1,m_tmp2);
							mNormal.normalize();
							mDistance = mNormal * m_v2;
						}

		public Vector3	mNormalContent
						{
							get
							{
								return mNormal;
							}
							set
							{
								mNormal = value;
							}
						}
		public float	mDistanceContent
						{
							get
							{
								return mDistance;
							}
							set
							{
								mDistance = value;
							}
						}
		public int		testPoint(Vector3 m_Point)
						{
							// Tolerance of 1e-5 around the plane returns 0.
							float	m_delta = (float)(1 * System.Math.Pow(10,-5));		//precision
							float	m_test = mNormal * m_Point - mDistance;		//normal dot product point minus distance
							if(m_test > m_delta)							//if the result is > 0 the point is in front of the plane
							{
								return 1;
							}
							else if(m_test < -m_delta)						//otherwise the point is behind the plane
							{
								return -1;
							}
							else
							{
								return 0;									//when the result is within the given 
																			// precision the point is on the plane
							}
						}
	}
}
