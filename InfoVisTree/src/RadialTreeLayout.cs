/*
 * Places tree nodes on concentric rings in the XY plane and records the result as OpenGL display
 * lists. computeLayout puts the root at the origin and splits 360 degrees evenly among its
 * children. computeSubNodeLayout then recursively gives each child an equal share of its parent's
 * wedge and places the node at the wedge's middle angle. generateTreeList reads the stored
 * positions, so it must run after computeLayout; it compiles one list for the edges and one for
 * the lit node spheres.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenriRel.Math;
using Tao.OpenGl;

namespace InfoVis.Tree
{
    public class RadialTreeLayout : TreeLayout
    {
        public RadialTreeLayout(ref Tree m_Tree) : base()
        {
            this.mTree = m_Tree;
            mLinesSelected = false;
        }

        /// <summary>
        /// Recursif call to set node positon
        /// </summary>
        private void computeSubNodeLayout(TreeNode subNode, float angleMin, float angleMax, int layer)
        {
            // The wedge is split evenly among the children; the leaf divisor of 2 has no effect
            // because leaves never recurse.
            float step = (angleMax - angleMin) / ((subNode.mIsLeafContent) == true ? 2 : subNode.mSubNodesContent.Count);

            float angle = Utilities.degreesToRadians(angleMin + (angleMax - angleMin) / 2);

            int level = subNode.mLevelContent;
            float radius = 0.0f;

            // The radius is the sum of the square roots of the node counts for levels 0 through
            // this node's level, so crowded levels get wider gaps; counts 1, 4, 9 put a level-2
            // node at 1+2+3=6.
            for (int iLevel = 0; iLevel < level + 1; ++iLevel)
            {
                radius += (float)Math.Sqrt(mTree.mNodesPerLevelContent[iLevel]);
            }
            subNode.mPositionContent = new Vector3((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius, 0.0f);
            subNode.mRectangleContent = null;
            subNode.mSphereSizeContent = 0.1f;
          
            if (subNode.mIsLeafContent == false)
            {
                float angleMinSub = angleMin;
                float angleMaxSub = angleMinSub + step;
                foreach (KeyValuePair<int, TreeNode> treeNode in subNode.mSubNodesContent)
                {
                    // Children get consecutive, non-overlapping slices starting at angleMin.
                    computeSubNodeLayout(treeNode.Value, angleMinSub, angleMaxSub, layer + 1);
                    angleMinSub += step;
                    angleMaxSub += step;
                }
            }
        }

        /// <summary>
        /// entry point to compute the tree layout
        /// </summary>
        public override bool computeLayout()
        {
            TreeNode root = mTree.mRootNodeContent;
            root.mPositionContent = new Vector3(0.0f, 0.0f, 0.0f);
            float rootAngleMin = 0.0f;
            // With four children each gets 90 degrees: [0,90], [90,180], and so on. With no
            // children the loop below never runs.
            float rootAngleMax =360.0f / (float)root.mSubNodesContent.Count;
            float step = rootAngleMax;

            root.mSphereSizeContent = 0.1f;
            root.mRectangleContent = null;

            //for each sub node generate the layout
            foreach (KeyValuePair<int, TreeNode> pair in root.mSubNodesContent)
            {
                computeSubNodeLayout(pair.Value, rootAngleMin, rootAngleMax, 1);
                rootAngleMin += step;
                rootAngleMax += step;
            }
            return true;
        }

        /// <summary>
        /// Creates an display list to show the tree
        /// </summary>
        public override void generateTreeList()
        {
            this.mTreeList = Gl.glGenLists(1);
            Gl.glNewList(mTreeList, Gl.GL_COMPILE);
            Gl.glColor4f(0.9f, 0.9f, 0.9f, 0.9f);

            foreach (KeyValuePair<int, TreeNode> pair in mTree.mRootNodeContent.mSubNodesContent)
            {
                // Each edge starts at the root; the child's genDisplayList supplies the rest.
                Gl.glBegin(Gl.GL_LINES);
                Gl.glVertex3fv(mTree.mRootNodeContent.mPositionContent.toFloatArray());
                pair.Value.genDisplayList();
            }

            Gl.glEndList();

            this.mTreeNodeList = Gl.glGenLists(1);
            Gl.glNewList(mTreeNodeList, Gl.GL_COMPILE);
            Gl.glShadeModel(Gl.GL_SMOOTH);

            Gl.glEnable(Gl.GL_LIGHTING);
            Gl.glEnable(Gl.GL_LIGHT0);
            float[] light1_diffuse = { 0.8f, 0.8f, 0.8f, 1.0f };
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_DIFFUSE, light1_diffuse);
            float[] light1_specular = { 1, 1, 1, 1.0f };
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_SPECULAR, light1_specular);
            float[] light1_ambient = { 1, 1, 1, 1.0f };
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_AMBIENT, light1_ambient);
            float[] light1_position = { 0.0f, 5.0f, -20.0f, 1.0f };
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_POSITION, light1_position);
            mTree.mRootNodeContent.draw();

            // Lighting is switched off again before the list ends, so drawing done after calling
            // this list is not lit.
            Gl.glDisable(Gl.GL_LIGHTING);
            Gl.glDisable(Gl.GL_LIGHT0);

            Gl.glEndList();

        }
    }
}
