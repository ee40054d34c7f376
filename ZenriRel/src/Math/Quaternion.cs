/*
 * Represents rotations as quaternions with vector part v and scalar part s, starting at identity
 * (0,0,0,1). Instances are mutable: the load methods overwrite v and s in place, while the
 * operators, apply methods and object-returning properties give new objects. Axis-angle input
 * takes degrees and converts them through Utilities; createMatrix3 and createMatrix4 use the same
 * flat index layout that loadFromMatrix3 and loadFromMatrix4 read. Multiplying by a Vector3
 * rotates it, which is how the forward, up and right vectors are derived.
 */
using System;

namespace ZenriRel.Math
{
	public class Quaternion
	{
		/// <summary>
		/// Shared tolerance: it bounds a squared axis length in the axis loaders, the matrix trace
		/// test, and how far the squared norm may drift from 1 before normalize rescales.
		/// </summary>
		private static float		QUATERNION_EPSILON = 0.000001f;

		public static Vector3		WORLD_X_AXIS = new Vector3(1.0f, 0.0f, 0.0f);
		public static Vector3		WORLD_Y_AXIS = new Vector3(0.0f, 1.0f, 0.0f);
		public static Vector3		WORLD_Z_AXIS = new Vector3(0.0f, 0.0f, 1.0f);

		public static Vector3		FORWARD_VECTOR = new Vector3(0.0f, 0.0f, -1.0f);

		public Vector3				v;
		public float				s;

		public						Quaternion()
									{
										v = new Vector3();
										s = 1.0f;
									}
		/// <summary>
		/// Each constructor allocates v first because the load methods write into its fields rather
		/// than replacing it.
		/// </summary>
		public						Quaternion(Quaternion q)
					   				{
										v = new Vector3();
					   					loadFromQuaternion(q);
									}

		public						Quaternion(Vector3 axis)
					   				{
										v = new Vector3();
					   					loadFromAxis(axis);
									}

		public						Quaternion(Vector3 axis, float degrees)
					   				{
										v = new Vector3();
					   					loadFromAxisAndDegrees(axis, degrees);
									}

		public						Quaternion(Matrix3x3 m)
					   				{
										v = new Vector3();
					   					loadFromMatrix3(m);					   
									}

		public						Quaternion(Matrix4x4 m)
					   				{
										v = new Vector3();
					   					loadFromMatrix4(m);					   
									}

		public void					loadIdentity()
									{
										v.x = v.y = v.z = 0.0f;
										s = 1.0f;
									}

		public void					loadFromQuaternion(Quaternion q)
									{
										v.x = q.v.x;
										v.y = q.v.y;
										v.z = q.v.z;
										s = q.s;
									}

		/// <summary>
		/// Makes a pure quaternion (s = 0) holding the unit axis, not a rotation about it; an axis
		/// whose squared length is under the tolerance yields identity instead.
		/// </summary>
		public void					loadFromAxis(Vector3 axis)
									{
										if(axis.sqrLength < QUATERNION_EPSILON)
										{
											loadIdentity();
											return;
										}

										v.loadFromVector3(axis);
										// This is an exact comparison, so normalization is skipped
										// only when the length is precisely 1.
										if(v.length != 1.0f)
											v.normalize();

										s = 0.0f;
									}

		/// <summary>
		/// Standard axis-angle form: s = cos(θ/2) and v = unit axis times sin(θ/2). For 90 degrees
		/// about Y, θ/2 = π/4, so s ≈ 0.7071 and v ≈ (0, 0.7071, 0).
		/// </summary>
		public void					loadFromAxisAndDegrees(Vector3 axis, float degrees)
									{
										float					radians = Utilities.degreesToRadians(degrees);
										float					scale;

										if(axis.sqrLength < QUATERNION_EPSILON)
										{
											loadIdentity();
											return;
										}

										v.loadFromVector3(axis);

										if(v.length != 1.0f)
											v.normalize();

										scale = Utilities.fsinf(radians / 2.0f);

										s = Utilities.fcosf(radians / 2.0f);

										//scale going from vector to axis angle

										v.x = v.x * scale;
										v.y = v.y * scale;
										v.z = v.z * scale;
									}

		public void					loadRotationX(float degrees)
									{
										loadFromAxisAndDegrees(WORLD_X_AXIS, degrees);
									}

		public void					loadRotationY(float degrees)
									{
										loadFromAxisAndDegrees(WORLD_Y_AXIS, degrees);
									}

		public void					loadRotationZ(float degrees)
									{
										loadFromAxisAndDegrees(WORLD_Z_AXIS, degrees);
									}

		/// <summary>
		/// Reads a 3x3 rotation with its diagonal at indices 0, 4 and 8. When the trace is
		/// positive, s = 0.5/sqrt(trace+1); for the identity, trace 3 gives s = 0.25, v = 0 and
		/// scalar 0.25/0.25 = 1.
		/// </summary>
		public void					loadFromMatrix3(Matrix3x3 m)
									{
										float					t = m[0] + m[4] + m[8];		//sum of the major diagonal
										// This local s shadows the field, so the scalar part is
										// written through this.s.
										float					s;

										if(t > QUATERNION_EPSILON)
										{
											s = 0.5f / Utilities.fsqrtf(t + 1.0f);

											v.x = s*(m[5] - m[7]);
											v.y = s*(m[6] - m[2]);
											v.z = s*(m[1] - m[3]);

											this.s = 0.25f / s;
										}
										else
										{
											//if the trace of the matrix is not positive then identify
											//the largest major diagonal to find out what are the coordinates of the biggest value

											if(m[0] > m[4] && m[0] > m[8])
											{
												// Building from the largest diagonal term keeps the
												// square-root argument and the divisor away from
												// zero.
												s = 2.0f * Utilities.fsqrtf(1.0f + m[0] - m[4] - m[8]);

												v.x = 0.25f * s;
												v.y = (m[1] + m[3]) / s;
												v.z = (m[2] + m[6]) / s;
												this.s = (m[5] - m[7]) / s;
											}
											else if(m[4] > m[8])
											{
												s = 2.0f * Utilities.fsqrtf(1.0f + m[4] - m[0] - m[8]);

												v.x = (m[1] + m[3]) / s;
												v.y = 0.25f * s;
												v.z = (m[5] + m[7]) / s;
												this.s = (m[6] - m[2]) / s;
											}
											else
											{
												s = 2.0f * Utilities.fsqrtf(1.0f + m[8] - m[0] - m[4]);

												v.x = (m[2] + m[6]) / s;
												v.y = (m[5] + m[7]) / s;
												v.z = 0.25f * s;
												this.s = (m[1] - m[3]) / s;
											}
										}
									}

		/// <summary>
		/// Uses the same method for a 4x4 matrix, reading only the upper 3x3 block with its
		/// diagonal at 0, 5 and 10; t already includes the +1, so the positive branch takes sqrt(t)
		/// directly.
		/// </summary>
		public void					loadFromMatrix4(Matrix4x4 m)
									{
										float					t = m[0] + m[5] + m[10] + 1;
										float					s;

										if(t > QUATERNION_EPSILON)
										{
											s = 0.5f /Utilities.fsqrtf(t);

											v.x = s * (m[6] - m[9]);
											v.y = s * (m[8] - m[2]);
											v.z = s * (m[1] - m[4]);

											this.s = 0.25f / s;
										}
										else
										{
											if(m[0] > m[5] && m[0] > m[10])
											{
												s = 2.0f * Utilities.fsqrtf(1f + m[0] - m[5] - m[10]);

												v.x = 0.25f * s;
												v.y = (m[1] + m[4]) / s;
												v.z = (m[2] + m[8]) / s;
												this.s = (m[6] - m[9]) / s;
											}
											else if(m[5] > m[10])
											{
												s = 2.0f * Utilities.fsqrtf(1f + m[5] - m[0] - m[10]);

												v.x = (m[1] + m[4]) / s;
												v.y = 0.25f * s;
												v.z = (m[6] + m[9]) / s;
												this.s = ((m[8] - m[2]) / s);
											}
											else
											{
												s = 2.0f * Utilities.fsqrtf(1.0f + m[10] - m[0] - m[5]);

												v.x = (m[2] + m[8]) / s;
												v.y = (m[6] + m[9]) / s;
												v.z = 0.25f * s;
												this.s = (m[1] - m[4]) / s;
											}
										}
									}

		/// <summary>
		/// The test compares the squared norm to 1, which is enough because the norm and its square
		/// are 1 together. A zero quaternion passes the test and divides by a zero length, giving
		/// NaN components.
		/// </summary>
		public void					normalize()
									{
										float					norm = s*s + v.x*v.x + v.y*v.y + v.z*v.z;

										//normalize only if needed
										if(System.Math.Abs(norm - 1.0f) > QUATERNION_EPSILON)
										{
											float				len = Utilities.fsqrtf(norm);

											s /= len;
											v.x /= len;
											v.y /= len;
											v.z /= len;
										}
									}

		/// <summary>
		/// Standard rotation matrix from a quaternion assumed to be unit length; its index layout
		/// matches loadFromMatrix3, so the two round-trip for a unit quaternion, e.g. m[5] - m[7] =
		/// 4·v.x·s.
		/// </summary>
		public Matrix3x3			createMatrix3()
									{
										Matrix3x3				m = new Matrix3x3();

										m[0] = 1.0f - 2.0f*(v.y*v.y + v.z*v.z);
										m[1] = 2.0f*(v.x*v.y + v.z*s);
										m[2] = 2.0f*(v.x*v.z - v.y*s);

										m[3] = 2.0f*(v.x*v.y - v.z*s);
										m[4] = 1.0f - 2.0f*(v.x*v.x + v.z*v.z);
										m[5] = 2.0f*(v.z*v.y + v.x*s);

										m[6] = 2.0f*(v.x*v.z + v.y*s);
										m[7] = 2.0f*(v.y*v.z - v.x*s);
										m[8] = 1.0f - 2.0f*(v.x*v.x + v.y*v.y);

										return m;
									}

		/// <summary>
		/// Fills the same 3x3 block at indices 0-2, 4-6 and 8-10, with zero translation and m[15] =
		/// 1, matching loadFromMatrix4.
		/// </summary>
		public Matrix4x4 			createMatrix4()
									{
										Matrix4x4				m = new Matrix4x4();

										m[0] = 1.0f - 2.0f*(v.y*v.y + v.z*v.z);
										m[1] = 2.0f*(v.x*v.y + v.z*s);
										m[2] = 2.0f*(v.x*v.z - v.y*s);
										m[3] = 0.0f;

										m[4] = 2.0f*(v.x*v.y - v.z*s);
										m[5] = 1.0f - 2.0f*(v.x*v.x + v.z*v.z);
										m[6] = 2.0f*(v.z*v.y + v.x*s);
										m[7] = 0.0f;

										m[8] = 2.0f*(v.x*v.z + v.y*s);
										m[9] = 2.0f*(v.y*v.z - v.x*s);
										m[10] = 1.0f - 2.0f*(v.x*v.x + v.y*v.y);
										m[11] = 0.0f;

										m[12] = 0;
										m[13] = 0;
										m[14] = 0;
										m[15] = 1.0f;

										return m;
									}

		/// <summary>
		/// Returns this * q without modifying this; q is the right-hand factor, and the Y and Z
		/// versions use the same order.
		/// </summary>
		public Quaternion			applyRotationX(float degrees)
									{
										Quaternion q = generateRotationX(degrees);
		
										return this * q;
									}

		public Quaternion			applyRotationY(float degrees)
									{
										Quaternion q = generateRotationY(degrees);
		
										return this * q;
									}

		public Quaternion			applyRotationZ(float degrees)
									{
										Quaternion q = generateRotationZ(degrees);
		
										return this * q;
									}

		/// <summary>
		/// Negates the vector part only; for a unit quaternion this is the inverse rotation.
		/// </summary>
		public Quaternion			conjugate
									{
										get
										{
											Quaternion				q = new Quaternion();

											q.v = new Vector3(-v.x, -v.y, -v.z);
											q.s = s;

											return q;
										}
									}

		public Vector3				vector
									{
										get
										{
											return new Vector3(v);
										}
									}

		/// <summary>
		/// This local v shadows the field, so only the copy is normalized.
		/// </summary>
		public Vector3				normalizedVector
									{
										get
										{
											Vector3				v = new Vector3(this.v);

											v.normalize();

											return v;
										}
									}

		/// <summary>
		/// Assumes a unit quaternion: for s ≈ 0.7071 it gives 2·acos(0.7071) = π/2. If s drifts
		/// outside [-1, 1], Math.Acos returns NaN.
		/// </summary>
		public float				angleInRadians
									{
										get
										{
											return (float)System.Math.Acos(s) * 2.0f;
										}
									}

		public float				angleInDegrees
									{
										get
										{
											return Utilities.radiansToDegrees(angleInRadians);
										}
									}

		public float				length
									{
										get
										{
											return (float)System.Math.Sqrt(s * s + v.x * v.x + v.y * v.y + v.z * v.z);
										}
									}

		/// <summary>
		/// Copies first, so this instance keeps its own length.
		/// </summary>
		public Quaternion			normalized
									{
										get
										{
											Quaternion				q = new Quaternion(this);

											q.normalize();

											return q;
										}
									}

		/// <summary>
		/// Rotates FORWARD_VECTOR (0,0,-1); upVector and rightVector rotate the world Y and X axes
		/// in the same way.
		/// </summary>
		public Vector3				forwardVector
									{
										get
										{
											return this * FORWARD_VECTOR;
										}
									}

		public Vector3				upVector
									{
										get
										{
											return this * WORLD_Y_AXIS;
										}
									}

		public Vector3				rightVector
									{
										get
										{
											return this * WORLD_X_AXIS;
										}
									}

		public static Quaternion	generateRotationX(float degrees)
									{
										return new Quaternion(WORLD_X_AXIS, degrees);
									}

		public static Quaternion	generateRotationY(float degrees)
									{
										return new Quaternion(WORLD_Y_AXIS, degrees);
									}

		public static Quaternion	generateRotationZ(float degrees)
									{
										return new Quaternion(WORLD_Z_AXIS, degrees);
									}

		/// <summary>
		/// Hamilton product, where order matters because q1 * q2 and q2 * q1 generally differ. With
		/// q1 as identity (s = 1, v = 0), every term reduces to q2.
		/// </summary>
		public static Quaternion	operator * (Quaternion q1, Quaternion q2)
									{
										Vector3					v = new Vector3();
										float					s;

										s = q1.s*q2.s - q1.v.x*q2.v.x - q1.v.y*q2.v.y - q1.v.z*q2.v.z;
										v.x = q1.s*q2.v.x + q1.v.x*q2.s + q1.v.y*q2.v.z - q1.v.z*q2.v.y;
										v.y = q1.s*q2.v.y + q1.v.y*q2.s + q1.v.z*q2.v.x - q1.v.x*q2.v.z;
										v.z = q1.s*q2.v.z + q1.v.z*q2.s + q1.v.x*q2.v.y - q1.v.y*q2.v.x;

										Quaternion				q = new Quaternion();
										q.v = v;
										q.s = s;
										
										return q;
									}

		/// <summary>
		/// Expanded form of q·v·q*, which rotates v when q is unit length; a non-unit q also scales
		/// the result by its squared length. For 90 degrees about Y, (0,0,-1) maps to (-1,0,0).
		/// </summary>
		public static Vector3		operator * (Quaternion q, Vector3 v)
									{
										Vector3					vn = new Vector3();

										vn.x = q.s*q.s*v.x + 2*q.v.y*q.s*v.z - 2*q.v.z*q.s*v.y + q.v.x*q.v.x*v.x + 2*q.v.y*q.v.x*v.y + 2*q.v.z*q.v.x*v.z - q.v.z*q.v.z*v.x - q.v.y*q.v.y*v.x;
										vn.y = 2*q.v.x*q.v.y*v.x + q.v.y*q.v.y*v.y + 2*q.v.z*q.v.y*v.z + 2*q.s*q.v.z*v.x - q.v.z*q.v.z*v.y + q.s*q.s*v.y - 2*q.v.x*q.s*v.z - q.v.x*q.v.x*v.y;
										vn.z = 2*q.v.x*q.v.z*v.x + 2*q.v.y*q.v.z*v.y + q.v.z*q.v.z*v.z - 2*q.s*q.v.y*v.x - q.v.y*q.v.y*v.z + 2*q.s*q.v.x*v.y - q.v.x*q.v.x*v.z + q.s*q.s*v.z;

										return vn;
									}

		/// <summary>
		/// Prints the vector part first and the scalar last, as (x,y,z,s).
		/// </summary>
		public override string		ToString()
									{
										return "(" + v.x + "," + v.y + "," + v.z + "," + s + ")";
									}
	}

}
