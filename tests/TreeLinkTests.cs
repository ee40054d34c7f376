/*
 * Tests link bundling, drawing and selection on the radial layout of TreeTests' sample tree.
 * Control points follow the tree path between a link's ends. updateBoundlingStrength turns them
 * into flattened control points and curve points, and generateTreeList builds the display lists
 * that draw uses. The drawing tests read the back buffer and count blue curve pixels against
 * non-white ones, and each GL step runs inside gl.Run.
 */
using System.Linq;
using InfoVis.Tree;
using Tao.OpenGl;
using Xunit;
using ZenriRel.Math;

namespace ZenriRel.Tests
{
    [Collection("GL")]
    public class TreeLinkTests
    {
        private readonly GlFixture gl;

        public TreeLinkTests(GlFixture gl)
        {
            this.gl = gl;
        }

        private static adjacencyPair Pair(Tree tree, int startId)
        {
            // Single throws unless exactly one link starts at that node.
            return tree.mAllAdjacenciesContent.Single(a => a.start.mIdContent == startId);
        }

        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(expected.x, actual.x, 3);
            Assert.Equal(expected.y, actual.y, 3);
            Assert.Equal(expected.z, actual.z, 3);
        }

        // the caller's order up to the display lists, with blue curves
        private static RadialTreeLayout Bundled(Tree tree)
        {
            RadialTreeLayout layout = TreeTests.Radial(tree);
            layout.generateAdjacencyControlPoints();
            layout.updateBoundlingStrength(0.8f, true, false);
            layout.generateTreeList();
            return layout;
        }

        // clears to white and shows the radial sample's extent (radius below 6) over the window
        private static void View()
        {
            Gl.glViewport(0, 0, GlFixture.Size, GlFixture.Size);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            Gl.glOrtho(-6, 6, -6, 6, -10, 10);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            Gl.glClearColor(1, 1, 1, 1);
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
        }

        private static byte[] Read(int rows)
        {
            byte[] p = new byte[GlFixture.Size * rows * 4];
            Gl.glReadBuffer(Gl.GL_BACK);
            // GL rows start at the bottom, so rows [0, rows) are the lowest ones of the window.
            Gl.glReadPixels(0, 0, GlFixture.Size, rows, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, p);
            return p;
        }

        // counts the pixels of rows [0, rows) that are blue (curves) or just not white
        private static int Pixels(int rows, bool blue)
        {
            byte[] p = Read(rows);
            int count = 0;
            for (int i = 0; i < p.Length; i += 4)
            {
                // Blue means blue above red and green by more than 60, so (0, 0, 255) counts.
                // Non-white means any channel below 250, so grey (200, 200, 200) counts only
                // there.
                if (blue ? p[i + 2] - p[i] > 60 && p[i + 2] - p[i + 1] > 60 : p[i] < 250 || p[i + 1] < 250 || p[i + 2] < 250)
                    count++;
            }
            return count;
        }

        [Fact]
        public void LinksBundleThroughCommonAncestorAndFlattenByBeta()
        {
            Tree tree = TreeTests.Load(TreeTests.Sample);
            RadialTreeLayout layout = TreeTests.Radial(tree);
            layout.generateAdjacencyControlPoints();
            // a long path leaves the common ancestor out; a short one keeps it once
            Assert.Equal(new[] { 7, 3, 1, 2, 5 }, Pair(tree, 7).mControlPoints.Select(n => n.mIdContent));
            // The root, 0, is the common ancestor of 7 and 5 even though it is left out of the
            // points.
            Assert.Equal(0, Pair(tree, 7).lca.mIdContent);
            Assert.Equal(new[] { 3, 1, 4 }, Pair(tree, 3).mControlPoints.Select(n => n.mIdContent));
            Assert.Equal(1, Pair(tree, 3).lca.mIdContent);
            // When one end is the ancestor, as 1 is here, the path starts at it.
            Assert.Equal(new[] { 1, 3, 7 }, Pair(tree, 1).mControlPoints.Select(n => n.mIdContent));
            Assert.Equal(1, Pair(tree, 1).lca.mIdContent);

            gl.Run(() => layout.updateBoundlingStrength(1, true, true));
            // There is one flattened point per control point, and the five-point link 7-5 comes
            // last in the list.
            Assert.Equal(new[] { 3, 3, 5 }, tree.mAllAdjacenciesContent.Select(a => a.mFlattenedControlPoints.Count));
            foreach (adjacencyPair adj in tree.mAllAdjacenciesContent)
            {
                // At strength 1 the flattened points sit on the control points themselves.
                for (int i = 0; i < adj.mControlPoints.Count; i++)
                    AssertNear(adj.mControlPoints[i].mPositionContent, adj.mFlattenedControlPoints[i]);
                // The curve starts and ends on the two node positions.
                AssertNear(adj.start.mPositionContent, adj.mCurvePoints.First());
                AssertNear(adj.end.mPositionContent, adj.mCurvePoints.Last());
            }
            // the quadratic Bezier's middle: a quarter of each end and half the ancestor
            adjacencyPair shortPair = Pair(tree, 3);
            Vector3 middle = 0.25f * (shortPair.start.mPositionContent + shortPair.end.mPositionContent) + 0.5f * shortPair.lca.mPositionContent;
            AssertNear(middle, shortPair.mCurvePoints[shortPair.mCurvePoints.Count / 2]);

            // At strength 0 the flattened points lie evenly on the straight line, i/4 of the way
            // for i = 0 to 4.
            gl.Run(() => layout.updateBoundlingStrength(0, false, false));
            adjacencyPair longPair = Pair(tree, 7);
            Vector3 s = longPair.start.mPositionContent, t = longPair.end.mPositionContent;
            for (int i = 0; i < 5; i++)
                AssertNear(s + (i / 4f) * (t - s), longPair.mFlattenedControlPoints[i]);

            // fifteen evenly spaced points (degree 14): the curve runs straight through them
            var line = new adjacencyPair();
            for (int i = 0; i < 15; i++)
                line.mFlattenedControlPoints.Add(new Vector3(i, 0, 0));
            // Static, so the value stays set for tests that run later.
            adjacencyPair.mostControlPoints = 15;
            gl.Run(() => line.buildDisplayList(false, false));
            // Every 15th curve point lands at k * 14 / 150 along x; k = 75 gives 7, the middle
            // key.
            for (int k = 0; k <= 150; k += 15)
                AssertNear(new Vector3(k * 14 / 150f, 0, 0), line.mCurvePoints[k]);
        }

        [Fact]
        public void DrawFillsFramebufferInBothPasses()
        {
            gl.Run(() =>
            {
                TreeLayout layout = Bundled(TreeTests.Load(TreeTests.Sample));
                View();
                layout.draw(true);
                byte[] alone = Read(GlFixture.Size);
                int blue = Pixels(GlFixture.Size, true);
                // Curves are drawn, and something besides them too, since more pixels are
                // non-white than blue.
                Assert.True(blue > 0 && Pixels(GlFixture.Size, false) > blue);

                View();
                // The pass without alpha draws the curves too.
                layout.draw(false);
                blue = Pixels(GlFixture.Size, true);
                Assert.True(blue > 0 && Pixels(GlFixture.Size, false) > blue);
                // the alpha pass blends by alpha again after the pass without it
                View();
                layout.draw(true);
                // The first picture comes back byte for byte, so the pass without alpha leaves
                // nothing that changes the next draw.
                Assert.Equal(alone, Read(GlFixture.Size));
            });
        }

        [Fact]
        public void SelectionDrawsOnlyNodeCurvesAndRubberbandPicksCrossedCurve()
        {
            gl.Run(() =>
            {
                Tree tree = TreeTests.Load(TreeTests.Sample);
                TreeLayout layout = Bundled(tree);
                TreeNode root = tree.mRootNodeContent;
                // only the curve 7-5 reaches the lower half (rows below 30)
                View();
                layout.draw(true);
                Assert.True(Pixels(30, true) > 0);
                // node 4 lies on 3-4 only; the root is the common ancestor of 7-5
                layout.setSelectedNode(root.getSubNodeFromId(4));
                View();
                layout.draw(true);
                Assert.True(Pixels(GlFixture.Size, true) > 0);
                Assert.Equal(0, Pixels(30, true));
                layout.setSelectedNode(root);
                View();
                layout.draw(true);
                Assert.True(Pixels(30, true) > 0);

                // a short line across the last segment of 7-5, far below the other curves
                layout.setSelectedNode(null);
                adjacencyPair crossed = Pair(tree, 7);
                Vector3 a = crossed.mCurvePoints[crossed.mCurvePoints.Count - 2], b = crossed.mCurvePoints.Last();
                // Rotating the segment a to b by 90 degrees in the xy-plane gives the crossing
                // direction.
                Vector3 across = new Vector3(a.y - b.y, b.x - a.x, 0);
                across.normalize();
                Vector3 m = (a + b) / 2;
                layout.selectWithLine(m - 0.3f * across, m + 0.3f * across);
                View();
                layout.draw(true);
                // Only the crossed curve is marked selected.
                Assert.True(crossed.mSelected);
                Assert.False(Pair(tree, 3).mSelected || Pair(tree, 1).mSelected);
            });
        }
    }
}
