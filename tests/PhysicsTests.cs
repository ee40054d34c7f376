/*
 * Checks BoundingBox point tests, direction-picked corners, merging and offsets, and the three-way
 * result of Plane.testPoint.
 */
using Xunit;
using ZenriRel.Math;
using ZenriRel.Physics;

namespace ZenriRel.Tests
{
    public class PhysicsTests
    {
        [Fact]
        public void BoundingBoxTestsPointsPicksCornersAndMerges()
        {
            var box = new BoundingBox(new Vector3(0, 0, 0), new Vector3(1, 2, 3));
            // The max corner itself counts as inside.
            Assert.True(box.isInside(new Vector3(1, 2, 3)));
            Assert.False(box.isInside(new Vector3(0.5f, 2.5f, 1)));
            // On each axis VertexP takes the max for a positive direction component and the min
            // for a negative one, so (1, -1, 0.5) gives (1, 0, 3). VertexN takes the opposite
            // corner, (0, 2, 0).
            MathTests.Near(box.VertexP(new Vector3(1, -1, 0.5f)), 1, 0, 3);
            MathTests.Near(box.VertexN(new Vector3(1, -1, 0.5f)), 0, 2, 0);

            var other = new BoundingBox(new Vector3(-1, 1, 1), new Vector3(0.5f, 4, 2));
            // The sum spans both boxes: the per-axis minimum of the mins and maximum of the maxes.
            var sum = box + other;
            MathTests.Near(sum.mMinContent, -1, 0, 0);
            MathTests.Near(sum.mMaxContent, 1, 4, 3);
            MathTests.Near((box + new Vector3(10, 0, 0)).mMinContent, 10, 0, 0);

            // In world space the first box spans x 10..11 and the second z -4..-3.
            var world = BoundingBox.concatenateBB(box, new Vector3(10, 0, 0), other, new Vector3(0, 0, -5));
            MathTests.Near(world.mMinContent, -1, 0, -4);
            MathTests.Near(world.mMaxContent, 11, 4, 3);
        }

        [Fact]
        public void PlaneTellsFrontOnAndBehindForAPlaneOffTheOrigin()
        {
            // The plane z = 2, normal +z.
            var plane = new Plane(new Vector3(0, 0, 2), new Vector3(1, 0, 2), new Vector3(0, 1, 2));
            Assert.Equal(1, plane.testPoint(new Vector3(5, 5, 3)));
            // A point on the plane gives 0; the front is the side the normal points to.
            Assert.Equal(0, plane.testPoint(new Vector3(5, -5, 2)));
            Assert.Equal(-1, plane.testPoint(new Vector3(0, 0, 1)));
        }
    }
}
