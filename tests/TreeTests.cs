/*
 * Tests of the tree loader and its layouts. Each test writes a sample tree to a temporary file,
 * loads it, counts levels, runs a radial or tree-map layout and checks node positions. It then
 * draws the layout's display lists on GlFixture's GL thread and reads back single pixels and light
 * state. The helpers are used in order: Load, then Radial or a direct layout, then Node and
 * CallList. Levels are always counted before a layout is built, and every GL call goes through
 * gl.Run so it reaches the thread that holds the context.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using InfoVis.Tree;
using Tao.OpenGl;
using Xunit;
using ZenriRel.Math;

namespace ZenriRel.Tests
{
    [Collection("GL")]
    public class TreeTests
    {
        // levels 1, 2, 4, 1; "9 3" and "4 9" name an unknown id; "1 7" links an ancestor; the
        // empty line ends the links
        internal const string Sample = "0 root\n1 a\n2 b\n3 a1\n4 a2\n5 b1\n6 b2\n7 a1x\ninheritance\n"
            + "0 1\n0 2\n1 3\n1 4\n2 5\n2 6\n3 7\n9 3\nadjacency\n7 5\n3 4\n4 9\n1 7\n\n6 2\n";
        private readonly GlFixture gl;

        public TreeTests(GlFixture gl)
        {
            this.gl = gl;
        }

        internal static Tree Load(string text)
        {
            // A fresh GUID per call keeps separate loads from sharing a file, and the finally
            // deletes the file even when loading throws.
            string path = Path.Combine(Path.GetTempPath(), "ttree-" + Guid.NewGuid() + ".tree");
            File.WriteAllText(path, text);
            try { return Tree.loadFromFile(path); }
            finally { File.Delete(path); }
        }

        internal static RadialTreeLayout Radial(Tree tree)
        {
            // Levels are counted before the layout is built; the radial checks read mLevelContent
            // to pick a ring radius.
            tree.enumerateLevels();
            RadialTreeLayout layout = new RadialTreeLayout(ref tree);
            layout.computeLayout();
            return layout;
        }

        private static TreeNode Node(Tree tree, int id)
        {
            // Id 0 is answered with the root itself rather than by searching its descendants.
            return id == 0 ? tree.mRootNodeContent : tree.mRootNodeContent.getSubNodeFromId(id);
        }

        // calls the layout's list on black, seen from left to left + 64 * pixel on both axes, and
        // returns pixel (x, y)
        private static byte[] CallList(TreeLayout layout, string field, float left, float pixel, int x, int y)
        {
            Gl.glViewport(0, 0, GlFixture.Size, GlFixture.Size);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            // Both axes map left .. left + 64 * pixel onto the 64-pixel viewport, so pixel column
            // x covers left + x * pixel to left + (x + 1) * pixel.
            Gl.glOrtho(left, left + GlFixture.Size * pixel, left, left + GlFixture.Size * pixel, -1, 1);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            // Lighting, texturing, depth testing and blending are off so the pixel shows only the
            // list's own colour, neither shaded, hidden nor mixed with the black clear; callers
            // only ask that red is nonzero.
            foreach (int cap in new[] { Gl.GL_LIGHTING, Gl.GL_TEXTURE_2D, Gl.GL_DEPTH_TEST, Gl.GL_BLEND })
                Gl.glDisable(cap);
            Gl.glClearColor(0, 0, 0, 0);
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
            // The list id is read by name from a non-public instance field of TreeLayout; a wrong
            // name makes GetField return null and the call throw, failing the test.
            Gl.glCallList((int)typeof(TreeLayout).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(layout));
            return GlFixture.ReadPixel(x, y);
        }

        [Fact]
        public void LoadReadsNodesParentsAndLinksAndCountsLevels()
        {
            Tree tree = Load(Sample);
            Assert.Equal(new[] { 1, 2 }, tree.mRootNodeContent.mSubNodesContent.Keys);
            Assert.Equal(new[] { 7 }, Node(tree, 3).mSubNodesContent.Keys);
            Assert.Equal("a1x", Node(tree, 7).mNameContent);
            Assert.True(Node(tree, 7).mIsLeafContent);
            // Only the three adjacency lines with known ids that come before the empty line are
            // kept, in file order.
            Assert.Equal(new[] { "7 5", "3 4", "1 7" }, tree.mAllAdjacenciesContent.Select(a => a.start.mIdContent + " " + a.end.mIdContent));
            // Node 7 holds only 5, so the link "1 7", which starts at node 1, is not among 7's
            // adjacents.
            Assert.Equal(new[] { 5 }, Node(tree, 7).mAdjacentsContent.Keys);

            tree.enumerateLevels();
            Assert.Equal(new[] { 1, 2, 4, 1 }, tree.mNodesPerLevelContent);
            Assert.Equal(3, Node(tree, 7).mLevelContent);

            // nodes made as leaves take children, and searches and inserts pass through them
            var root = new TreeNode(10, "r", false);
            var inner = new TreeNode(12, "i", false);
            root.addSubNode(new TreeNode(11, "l", true));
            root.addSubNode(inner);
            inner.addSubNode(new TreeNode(13, "c", true));
            // addIntoSubNode finds node 13 two levels down, under inner, and hangs node 14 below
            // it; the last assert reads it back at index 0.
            root.addIntoSubNode(13, new TreeNode(14, "d", true));
            Assert.Null(root.getSubNodeFromId(99));
            Assert.Same(inner, root.getSubNodeFromIndex(1));
            Assert.Equal(14, root.getSubNodeFromId(13).getSubNodeFromIndex(0).mIdContent);
        }

        // the w of light 0's position, which a light list set: 1 for a light at a point
        private static float LightW()
        {
            var position = new float[4];
            // GL answers the position in eye coordinates, but that transform leaves w at 1 for a
            // point light and 0 for a directional one.
            Gl.glGetLightfv(Gl.GL_LIGHT0, Gl.GL_POSITION, position);
            return position[3];
        }

        [Fact]
        public void RadialLayoutPutsLevelsOnRingsAndChildrenInParentSlices()
        {
            Tree tree = Load(Sample);
            RadialTreeLayout layout = Radial(tree);
            // slices: root children halves, their children quarters, 7 the whole slice of 3
            int[] angles = { 0, 90, 270, 45, 135, 225, 315, 45 };
            float[] radii = { 0, 1 + (float)System.Math.Sqrt(2), 3 + (float)System.Math.Sqrt(2), 4 + (float)System.Math.Sqrt(2) };
            // The loop starts at 1 because the root sits at radius 0, where its angle says
            // nothing.
            for (int id = 1; id < angles.Length; id++)
            {
                Vector3 p = Node(tree, id).mPositionContent;
                Assert.Equal(radii[Node(tree, id).mLevelContent], p.length, 3);
                // Atan2 gives -180 .. 180; adding 360 and taking the remainder folds that into 0
                // .. 360, so node 6 at -45 compares as 315.
                Assert.Equal(angles[id], (System.Math.Atan2(p.y, p.x) * 180 / System.Math.PI + 360) % 360, 2);
            }

            gl.Run(() =>
            {
                layout.generateTreeList();
                // node 1's line from the root runs up x = 0, through pixel (32, 44), whose centre
                // is (0, 1.2) at 0.1 a pixel from -3.25; the root's sphere (0.1) covers (32, 32)
                Assert.NotEqual(0, CallList(layout, "mTreeList", -3.25f, 0.1f, 32, 44)[0]);
                Assert.NotEqual(0, CallList(layout, "mTreeNodeList", -3.25f, 0.1f, 32, 32)[0]);
                Assert.Equal(1f, LightW());
            });
        }

        [Fact]
        public void TreeMapNestsChildBoxesSplittingWidthThenHeight()
        {
            Tree tree = Load(Sample);
            tree.enumerateLevels();
            // The root box is laid out in this 800 by 600 area; the left-side pixel check below
            // depends on the 800.
            TreeMapLayout layout = new TreeMapLayout(ref tree, 800, 600);
            layout.computeLayout();
            CheckBoxes(tree.mRootNodeContent);

            gl.Run(() =>
            {
                layout.generateTreeList();
                // 800 wide with 4 levels puts the root box's left side at -(800 / 20 * 3 - 5) =
                // -115, in pixel column 3 at 4 a pixel from -128; the root's sphere (0.3) as above
                Assert.NotEqual(0, CallList(layout, "mTreeList", -128, 4, 3, 32)[0]);
                Assert.NotEqual(0, CallList(layout, "mTreeNodeList", -3.25f, 0.1f, 32, 32)[0]);
                Assert.Equal(1f, LightW());
            });
        }

        // each child's box lies inside its parent's, after its previous sibling along the split
        // axis, and spans the parent's inner extent on the other axis
        private static void CheckBoxes(TreeNode node)
        {
            Vector3 a = node.mRectangleContent[0], b = node.mRectangleContent[2];
            // Even levels, the root's level 0 among them, split their children along x and odd
            // levels along y.
            bool byWidth = node.mLevelContent % 2 == 0;
            // MinValue lets the first child pass the ordering check; each later child must start
            // past the far edge of the one before.
            float previous = float.MinValue;
            foreach (TreeNode child in node.mSubNodesContent.Values)
            {
                Vector3 c = child.mRectangleContent[0], d = child.mRectangleContent[2];
                Assert.True(c.x > a.x && d.x < b.x && c.y > a.y && d.y < b.y);
                Assert.True((byWidth ? c.x : c.y) > previous);
                previous = byWidth ? d.x : d.y;
                // On the other axis the child spans the parent's extent less one border on each
                // side.
                Assert.Equal((byWidth ? b.y - a.y : b.x - a.x) - 2 * TreeMapLayout.borderwidth, byWidth ? d.y - c.y : d.x - c.x, 3);
                Assert.Equal((c.x + d.x) / 2, child.mPositionContent.x, 3);
                Assert.Equal((c.y + d.y) / 2, child.mPositionContent.y, 3);
                CheckBoxes(child);
            }
        }

        [Fact]
        public void RayThroughNodePicksItAndMissGivesNothing()
        {
            Tree tree = Load(Sample);
            TreeLayout layout = Radial(tree);
            TreeNode node = Node(tree, 5);
            // Both points sit 0.05 from node 5's centre in x, inside its 0.1 sphere, and 10 in
            // front of and behind it, so the segment crosses the node along z.
            Vector3 near = node.mPositionContent + new Vector3(0.05f, 0, 10), far = node.mPositionContent + new Vector3(0.05f, 0, -10);
            // rayPick names the hit as id, comma, name; select returns the node object itself.
            Assert.Equal("5, b1", layout.rayPick(near, far));
            Assert.Same(node, layout.select(near, far));

            // (50, 50) lies far beyond the outermost ring at about 5.4 from the centre, so the ray
            // meets no node.
            Vector3 missNear = new Vector3(50, 50, 10), missFar = new Vector3(50, 50, -10);
            // A miss gives an empty string from rayPick and null from select.
            Assert.Equal("", layout.rayPick(missNear, missFar));
            Assert.Null(layout.select(missNear, missFar));
        }
    }
}
