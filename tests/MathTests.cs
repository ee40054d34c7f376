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
            // Half turns about (3,2,1) and (1,3,2) take the x- and y-heavy branches: x turns to
            // 2(n.x)n - x, with |n|^2 = 14.
            foreach (var n in new[] { new Vector3(3, 2, 1), new Vector3(1, 3, 2) })
                Near(new Quaternion(new Quaternion(n, 180).createMatrix4()) * new Vector3(1, 0, 0),
                    2 * n.x * n.x / 14 - 1, 2 * n.x * n.y / 14, 2 * n.x * n.z / 14);

            // Back from the 3x3 matrix: 75 degrees about (-2,1,4)/sqrt(21) (positive trace) and
            // 170 degrees about y (y-heavy diagonal) give v = sin(a/2) axis, s = cos(a/2).
            float sin = (float)System.Math.Sin(37.5 * System.Math.PI / 180), root = (float)System.Math.Sqrt(21);
            var back = new Quaternion(new Quaternion(new Vector3(-2, 1, 4), 75).createMatrix3());
            Near(back.v, -2 * sin / root, sin / root, 4 * sin / root);
            Assert.Equal(System.Math.Cos(37.5 * System.Math.PI / 180), back.s, 4);
            back = new Quaternion(new Quaternion(new Vector3(0, 1, 0), 170).createMatrix3());
            Near(back.v, 0, (float)System.Math.Sin(85 * System.Math.PI / 180), 0);
            Assert.Equal(System.Math.Cos(85 * System.Math.PI / 180), back.s, 4);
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
            // Keys moved by (0,5,0) move the curve by the same, the tangents stay.
            var moved = new HermiteSplineInterpolation(points.ConvertAll(p => p + new Vector3(0, 5, 0)));
            MathTests.Near(moved.interPolateTime(250000), 0.25f, 5.15625f, 0);
            // Four keys: the last one, out of the groups of three, gets a tangent too.
            var four = new HermiteSplineInterpolation(new List<Vector3>(points) { new Vector3(3, 1, 0) });
            MathTests.Near(four.interPolateTime(3000000), 3, 1, 0);

            var path = new LinearPath(points);
            MathTests.Near(path.interPolateTime(2000000), 2, 0, 0);
            MathTests.Near(gl.Run(() => path.interPolateTime(2500000)), 2, 0, 0);
            Assert.True(path.mEndOfCurveContent);
            // A path made empty draws nothing.
            gl.Run(() => new LinearPath().draw());
        }
    }
}
