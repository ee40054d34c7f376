using System.Collections.Generic;
using Xunit;
using ZenriRel.Graphics;
using ZenriRel.Math;

namespace ZenriRel.Tests
{
    public class MathTests
    {
        internal static void Near(Vector3 v, float x, float y, float z)
        {
            Assert.Equal(x, v.x, 4);
            Assert.Equal(y, v.y, 4);
            Assert.Equal(z, v.z, 4);
        }

        [Fact]
        public void VectorsMatricesAndQuaternionsKeepTheColumnLayout()
        {
            Near(Vector3.crossProduct(new Vector3(1, 2, 3), new Vector3(4, 5, 6)), -3, 6, -3);

            // a * b swaps a's first two columns and doubles the third; b * a would differ.
            var a = new Matrix3x3(new Vector3(1, 2, 3), new Vector3(4, 5, 6), new Vector3(7, 8, 10));
            var b = new Matrix3x3(new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 2));
            Assert.Equal(new float[] { 4, 5, 6, 1, 2, 3, 14, 16, 20 }, (a * b).array);
            Near(a * new Vector3(1, 1, 1), 12, 15, 19);

            // 90 degrees about z turns x into y, in the quaternion and in both matrices made of it.
            var q = new Quaternion(new Vector3(0, 0, 2), 90);
            Near(q * new Vector3(1, 0, 0), 0, 1, 0);
            Near(new Matrix3x3(q) * new Vector3(1, 0, 0), 0, 1, 0);
            Assert.Equal(1, q.createMatrix4()[1], 4);

            // Half turn about n = (1,2,2)/3 is 2nn^T - I; the quaternion read back turns x like it.
            var half = new Matrix4x4();
            float[] r = { -7, 4, 4, 4, -1, 8, 4, 8, -1 };
            for (int i = 0; i < 9; i++)
                half[i / 3 * 4 + i % 3] = r[i] / 9f;
            Near(new Quaternion(half) * new Vector3(1, 0, 0), -7 / 9f, 4 / 9f, 4 / 9f);
        }
    }

    [Collection("GL")]
    public class PathTests
    {
        private readonly GlFixture gl;

        public PathTests(GlFixture gl)
        {
            this.gl = gl;
        }

        [Fact]
        public void InterpolationsPassTheirPointsAndThePathStopsAtTheEnd()
        {
            // Points sit at times 0, 1e6 and 2e6.
            var points = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(1, 1, 0), new Vector3(2, 0, 0) };

            var linear = new LinearInterpolation(points);
            MathTests.Near(linear.interPolateTime(250000), 0.25f, 0.25f, 0);
            MathTests.Near(linear.interPolateTime(1500000), 1.5f, 0.5f, 0);

            var catmull = new CatmullRomSplineInterpolation(points);
            MathTests.Near(catmull.interPolateTime(0), 0, 0, 0);
            MathTests.Near(catmull.interPolateTime(1000000), 1, 1, 0);
            MathTests.Near(catmull.interPolateTime(2000000), 2, 0, 0);
            MathTests.Near(catmull.interPolateTime(500000), 0.5f, 0.625f, 0);

            // All tangents are (1,0,0) here; at u = 0.25: p2 * 0.15625 + t * (0.140625 - 0.046875).
            var hermite = new HermiteSplineInterpolation(points);
            MathTests.Near(hermite.interPolateTime(1000000), 1, 1, 0);
            MathTests.Near(hermite.interPolateTime(2000000), 2, 0, 0);
            MathTests.Near(hermite.interPolateTime(250000), 0.25f, 0.15625f, 0);

            var path = new LinearPath(points);
            MathTests.Near(path.interPolateTime(2000000), 2, 0, 0);
            MathTests.Near(gl.Run(() => path.interPolateTime(2500000)), 2, 0, 0);
            Assert.True(path.mEndOfCurveContent);
        }
    }
}
