/*
 * Static helpers for angle conversion, plus thin wrappers around System.Math. In each wrapper
 * name, the first letter gives the return type and the last letter the argument type, f for float
 * and d for double, so fsind takes a double and returns a float. Float results are narrowed from
 * the double computation.
 */
using System;

using Tao.OpenGl;

using Glu = Tao.OpenGl.Glu;

using ZenriRel.Physics;

namespace ZenriRel.Math
{
    public class Utilities
    {
        public const int MILLISECONDFACTOR = 1000000;

        public static float degreesToRadians(float degrees)
        {
            // Multiplies by pi/180, so 180 degrees gives about 3.14159, narrowed to float.
            return (float)(degrees * 0.017453292519943295);
        }
        public static float radiansToDegrees(float radians)
        {
            // Multiplies by 180/pi, the inverse of degreesToRadians.
            return (float)(radians * 57.29577951308232);
        }
        //error-free square root
        public static float fsqrtf(float x)
        {
            // A negative input gives NaN, as System.Math.Sqrt does.
            return (float)System.Math.Sqrt(x);
        }
        public static float fsqrtd(double x)
        {
            return (float)System.Math.Sqrt(x);
        }
        public static double dsqrtd(double x)
        {
            return System.Math.Sqrt(x);
        }
        public static double dsqrtf(float x)
        {
            return System.Math.Sqrt(x);
        }

        //error-free sinus
        public static float fsinf(float x)
        {
            return (float)System.Math.Sin(x);
        }
        public static float fsind(double x)
        {
            return (float)System.Math.Sin(x);
        }
        public static double dsinf(float x)
        {
            return System.Math.Sin(x);
        }
        public static double dsind(double x)
        {
            return System.Math.Sin(x);
        }
        //error-free cos
        public static float fcosf(float x)
        {
            return (float)System.Math.Cos(x);
        }
        public static float fcosd(double x)
        {
            return (float)System.Math.Cos(x);
        }
        public static double dcosf(float x)
        {
            return System.Math.Cos(x);
        }
        public static double dcosd(double x)
        {
            return System.Math.Cos(x);
        }
        //error-free cotangent
        public static float fcotf(float x)
        {
            // Computed as the reciprocal of the tangent; at 0 the tangent is 0, so the result is
            // positive infinity rather than an exception.
            return 1 / (float)System.Math.Tan(x);
        }
        public static float fcotd(double x)
        {
            // The tangent is narrowed to float before the division.
            return 1 / (float)System.Math.Tan(x);
        }
        public static double dcotf(float x)
        {
            return 1 / System.Math.Tan(x);
        }
        public static double dcotd(double x)
        {
            return 1 / System.Math.Tan(x);
        }
    }
}
