/*
 * Lays the tree out as a nested treemap in the z = 0 plane. computeLayout gives the root a box
 * sized from the window and cuts it into columns for the root's children. computeSubNodeLayout
 * recurses from there, alternating columns on even levels and rows on odd ones, and puts each node
 * at its box centre. generateTreeList then compiles one list of box outlines and one of lit
 * spheres, which the inherited draw replays after the curves. The level count must be known at
 * construction, since the extent scales with it.
 */
using System.Collections.Generic;
using Tao.OpenGl;
using ZenriRel.Math;

namespace InfoVis.Tree
{
    public class TreeMapLayout : TreeLayout
    {
        private float mWidthHalf;
        private float mHeightHalf;
        /// <summary>
        /// Gap in world units between sibling boxes and inside a parent's edge; shared by all
        /// instances.
        /// </summary>
        public static float borderwidth = 0.5f;
        
        // standard constructor
        public TreeMapLayout(ref Tree m_Tree, int windowWidth, int windowHeight)
        {
            mTree = m_Tree;
            // Level counts come from Tree.enumerateLevels, which must have run; e.g. an 800-pixel
            // width and 4 levels give 40 · 3 = 120, so the root box spans x from −115 to 115.
            mWidthHalf = (windowWidth / 20.0f) * (mTree.mNodesPerLevelContent.Count - 1);
            mHeightHalf = (windowHeight / 20.0f) * (mTree.mNodesPerLevelContent.Count - 1);
            mLinesSelected = false;
        }

        // generation of each subnodes recursive rectangle space
        private void computeSubNodeLayout(TreeNode subNode, List<Vector3> rect, Vector3 centerpos, int level)
        {
            subNode.mPositionContent = centerpos;
            // Non-root spheres are smaller than the root's 0.3; draw and rayPick both size from
            // this value.
            subNode.mSphereSizeContent = 0.1f;
            subNode.setRectangeCoordinates(rect);
            if (!subNode.mIsLeafContent)
            {
                int subNodeCount = subNode.mSubNodesContent.Count;
                // Corners run min-x/min-y, max-x/min-y, max-x/max-y, min-x/max-y, so indices 0 and
                // 2 give the extent.
                float nodeWidth = rect[2].x - rect[0].x;
                float nodeHeight = rect[2].y - rect[0].y;
                float flex;
                float xflex, yflex;
                if (level % 2 == 0) // range: whole width, divided horizontal
                {
                    // Two outer borders plus one per child are reserved; e.g. width 100 and 3
                    // children give (100 − 1 − 1.5)/3 = 32.5 per column, stepped by 33.
                    xflex = nodeWidth - (2 * borderwidth) - (subNodeCount * borderwidth);
                    flex = xflex / subNodeCount;
                    yflex = nodeHeight - (2 * borderwidth);
                }
                else if (level % 2 == 1) // range: whole height shortened, divided vertical
                {
                    // Here flex holds the full inner width and yflex the per-child row height.
                    yflex = nodeHeight - (2 * borderwidth) - (subNodeCount * borderwidth);
                    flex = nodeWidth - (2 * borderwidth);
                    yflex = yflex / subNodeCount;
                }
                else
                {
                    // Reached only for a negative odd level, where % yields −1; the children then
                    // get no layout.
                    return;
                }

                Vector3 topleftbox = new Vector3(rect[0].x + borderwidth, rect[0].y + borderwidth, 0);
                // Each following child box is shifted by its size plus one border along the split
                // axis.
                Vector3 bottomrightbox = new Vector3(rect[0].x + borderwidth + flex, rect[0].y + borderwidth + yflex, 0);
                foreach (KeyValuePair<int, TreeNode> kvp in subNode.mSubNodesContent)
                {
                    List<Vector3> newbox = new List<Vector3>();
                    newbox.Add(topleftbox);
                    newbox.Add(new Vector3(bottomrightbox.x, topleftbox.y, 0));
                    newbox.Add(bottomrightbox);
                    newbox.Add(new Vector3(topleftbox.x, bottomrightbox.y, 0));
                    Vector3 center = topleftbox + ((bottomrightbox - topleftbox) / 2);
                    computeSubNodeLayout(kvp.Value, newbox, center, level + 1);
                    if (level % 2 == 0)
                    {
                        topleftbox += new Vector3(flex + borderwidth, 0, 0);
                        bottomrightbox += new Vector3(flex + borderwidth, 0, 0);
                    }
                    else if (level % 2 == 1)
                    {
                        topleftbox += new Vector3(0, yflex + borderwidth, 0);
                        bottomrightbox += new Vector3(0, yflex + borderwidth, 0);
                    }
                }
            }
        }

        // layout of the tree on a 2d plain
        public override bool computeLayout()
        {
            TreeNode rootNode = mTree.mRootNodeContent;

            rootNode.mPositionContent = new Vector3(0, 0, 0);
            List<Vector3> boxCoord = new List<Vector3>();
            boxCoord.Add(new Vector3(-(mWidthHalf - 5), -(mHeightHalf - 5), 0));
            boxCoord.Add(new Vector3(mWidthHalf - 5, -(mHeightHalf - 5), 0));
            boxCoord.Add(new Vector3(mWidthHalf - 5, mHeightHalf - 5, 0));
            boxCoord.Add(new Vector3(-(mWidthHalf - 5), mHeightHalf - 5, 0));

            rootNode.setRectangeCoordinates(boxCoord);
            rootNode.mSphereSizeContent = 0.3f;

            int subNodeCount = rootNode.mSubNodesContent.Count;
            float nodeWidth = (mWidthHalf - 5) * 2;
            float nodeHeight = (mHeightHalf - 5) * 2;
            // Same split as an even level, so the root's children, laid out at level 1, divide
            // into rows.
            float widthFlex = nodeWidth - (2 * borderwidth) - (subNodeCount * borderwidth);
            float flex = widthFlex / subNodeCount;
            float heightFlex = nodeHeight - (2 * borderwidth);
            Vector3 topleftbox = new Vector3(-(mWidthHalf - 5) + borderwidth, -(mHeightHalf - 5) + borderwidth, 0);
            Vector3 bottomrightbox = new Vector3(-(mWidthHalf - 5) + borderwidth + flex, -(mHeightHalf - 5) + borderwidth + heightFlex, 0);
            foreach (KeyValuePair<int, TreeNode> kvp in rootNode.mSubNodesContent)
            {
                List<Vector3> newbox = new List<Vector3>();
                newbox.Add(topleftbox);
                newbox.Add(new Vector3(bottomrightbox.x, topleftbox.y, 0));
                newbox.Add(bottomrightbox);
                newbox.Add(new Vector3(topleftbox.x, bottomrightbox.y, 0));
                Vector3 center = topleftbox + ((bottomrightbox - topleftbox) / 2);
                computeSubNodeLayout(kvp.Value, newbox, center, 1);
                topleftbox += new Vector3(flex + borderwidth, 0, 0);
                bottomrightbox += new Vector3(flex + borderwidth, 0, 0);
            }

            return true;
        }
        
        // generation of a display list
        public override void generateTreeList()
        {
            mTreeList = Gl.glGenLists(1);
            Gl.glNewList(mTreeList, Gl.GL_COMPILE);

                Gl.glColor4f(0.9f, 0.9f, 0.9f, 0.9f);
                mTree.mRootNodeContent.genDisplayList();

            Gl.glEndList();

            mTreeNodeList = Gl.glGenLists(1);
            Gl.glNewList(mTreeNodeList, Gl.GL_COMPILE);
                // open gl commands for drawing nodes
                Gl.glShadeModel(Gl.GL_SMOOTH);
                // Lighting is switched on only inside this list and off at its end, so the other
                // lists' lines stay unlit.
                Gl.glEnable(Gl.GL_LIGHTING);
                Gl.glEnable(Gl.GL_LIGHT0);
                float[] diffuseLight = new float[] { 0.8f, 0.8f, 0.8f, 1.0f };
                Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_DIFFUSE, diffuseLight);
                float[] specularLight = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
                Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_SPECULAR, specularLight);
                float[] ambientLight = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
                Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_AMBIENT, ambientLight);
                // A light position set inside a display list is transformed by the modelview
                // matrix current when the list is replayed.
                float[] lightPos = new float[] { 0.0f, 5.0f, -20.0f, 1.0f };
                Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_POSITION, lightPos);

                mTree.mRootNodeContent.draw();

                // close gl commands
                Gl.glDisable(Gl.GL_LIGHTING);
                Gl.glDisable(Gl.GL_LIGHT0);

            Gl.glEndList();
        }
    }
}
