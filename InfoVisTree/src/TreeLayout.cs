using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using ZenriRel.Math;

namespace InfoVis.Tree
{
    /// <summary>
    /// Base for layouts: owns the compiled tree lists and the selection state, and turns links into
    /// bundled control point chains.
    /// </summary>
    public abstract class TreeLayout
    {
        // the tree to be drawn
        protected Tree mTree;

        // the tree gl-list
        protected int mTreeList;

        // the node gl-list
        protected int mTreeNodeList;

        // the selected tree node
        protected TreeNode mSelectedNode;

        // the start of the 'rubberband'
        protected Vector3 mStartSel;

        // the end of the 'rubberband'
        protected Vector3 mEndSel;

        // indicator if lines are already selected
        protected bool mLinesSelected;

        // algorithm, build your own!
        public abstract bool computeLayout();

        // generates the main display list
        public abstract void generateTreeList();

        // renders the whole tree
        public void draw(bool alphaPass)
        {
            // enable blending
            Gl.glEnable(Gl.GL_BLEND);

            // The alpha pass blends normally; otherwise GL_MIN keeps the darker of the new and
            // existing colours.
            if (alphaPass)
            {
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
                Gl.glBlendEquationEXT(Gl.GL_FUNC_ADD);
            }
            else
            {
                Gl.glBlendEquationEXT(Gl.GL_MIN);
            }

            // selection mode on a single node
            if (mSelectedNode != null)
            {
                // With a node selected, only curves that pass through it or have it as their
                // common ancestor are drawn.
                foreach (adjacencyPair adj in mTree.mAllAdjacenciesContent)
                {
                    if (adj.mControlPoints.Contains(mSelectedNode))
                    {
                        adj.drawDisplayList();
                    }
                    else if (adj.lca != null && adj.lca.mIdContent == mSelectedNode.mIdContent)
                    {
                        adj.drawDisplayList();
                    }
                }
            }

            // selection mode by the 'rubberband'
            else if (mStartSel != null && mEndSel != null && !mLinesSelected)
            {
                foreach (adjacencyPair adj in mTree.mAllAdjacenciesContent)
                {
                    if (adj.intersectWithLine(mStartSel, mEndSel))
                    {
                        adj.drawDisplayList();
                    }
                }
                // After the first rubberband frame, later frames draw only the pairs marked
                // mSelected.
                mLinesSelected = true;
            }

            // selection of a drawn rubberband
            else if (mStartSel != null && mEndSel != null && mLinesSelected)
            {
                foreach (adjacencyPair adj in mTree.mAllAdjacenciesContent)
                {
                    if (adj.mSelected)
                    {
                        adj.drawDisplayList();
                    }
                }
                mLinesSelected = true;
            }

            // default
            else
            {
                foreach (adjacencyPair adj in mTree.mAllAdjacenciesContent)
                {
                    adj.drawDisplayList();
                }
            }

            // disable blending
            Gl.glDisable(Gl.GL_BLEND);

            // render nodes
            Gl.glCallList(mTreeList);
            Gl.glCallList(mTreeNodeList);
        }

        // removes shared nodes between source and target tree node bundling lists
        protected void removeUntilLCA(List<TreeNode> m_start, List<TreeNode> m_end)
        {
            int i = m_start.Count - 1;
            int j = m_end.Count - 1;

            // Both lists end at the root. The loop strips the shared tail while the next-to-last
            // entries match, leaving the lowest common ancestor last in each list; it never
            // advances when the last entries differ.
            while (!(i == 0 || j == 0 || m_start[i - 1] != m_end[j - 1]))
            {
                if (m_start[i] == m_end[j] && m_start[i - 1] == m_end[j - 1])
                {
                    m_start.RemoveAt(i);
                    i--;
                    m_end.RemoveAt(j);
                    j--;
                }
            }
        }

        // computes each adjacency bounding
        public void generateAdjacencyControlPoints()
        {
            for (int i = 0; i < mTree.mAllAdjacenciesContent.Count; i++)
            {
                List<TreeNode> startTraversal = traverseForNode(mTree.mAllAdjacenciesContent[i].start.mIdContent);
                List<TreeNode> endTraversal = traverseForNode(mTree.mAllAdjacenciesContent[i].end.mIdContent);
                removeUntilLCA(startTraversal, endTraversal);
                // The lowest common ancestor is the last entry of the trimmed start path.
                mTree.mAllAdjacenciesContent[i].lca = startTraversal[startTraversal.Count - 1];
                // With a long path the common ancestor is dropped from both sides; with a short
                // path it is kept once, so the curve still bends.
                if ((startTraversal.Count - 1 + endTraversal.Count - 1) > 3)
                {
                    startTraversal.RemoveAt(startTraversal.Count - 1);
                    endTraversal.RemoveAt(endTraversal.Count - 1);
                }
                else
                {
                    endTraversal.RemoveAt(endTraversal.Count - 1);
                } 
                // Start path, then end path reversed, gives an ordered chain from start to end.
                endTraversal.Reverse();
                startTraversal.AddRange(endTraversal);
                
                // A fresh pair replaces the old one, so flattened points and selection state from
                // earlier are discarded.
                adjacencyPair tmp = new adjacencyPair();
                tmp.start = mTree.mAllAdjacenciesContent[i].start;
                tmp.end = mTree.mAllAdjacenciesContent[i].end;
                tmp.mControlPoints = startTraversal;
                tmp.lca = mTree.mAllAdjacenciesContent[i].lca;
                mTree.mAllAdjacenciesContent[i] = tmp;
            }
        }

        // traverses the whole tree for a given id to determine the own tree node bundling list
        public List<TreeNode> traverseForNode(int m_Id)
        {
            List<TreeNode> traversal = new List<TreeNode>();
            mTree.mRootNodeContent.searchNode(traversal, m_Id);
            return traversal;
        }

        // calls the underlying adjacency for each line-building with the parameter b
        public void updateBoundlingStrength(float beta, bool varyingAlpha, bool colorDir) 
        {
            mTree.flattenControlPoints(beta, varyingAlpha, colorDir);
        }

        // ray picking for simple and figuring out the node under the mouse pointer
        public string rayPick(Vector3 p_near, Vector3 p_far)
        {
            Vector3 ray = p_far - p_near;
            // rayPick in TreeNode assumes a unit ray for its distance test.
            ray.normalize();

            TreeNode selectedNode = mTree.mRootNodeContent.rayPick(p_near, ray);
            if (selectedNode == null)
            
                return "";
            
            else
            
                return selectedNode.mIdContent + ", " + selectedNode.mNameContent;
        }

        // ray-picking for selection
        public TreeNode select(Vector3 p_near, Vector3 p_far)
        {
            Vector3 ray = p_far - p_near;
            ray.normalize();

            return mTree.mRootNodeContent.rayPick(p_near, ray);
        }

        // for manual node-selection
        public void setSelectedNode(TreeNode m_selNode)
        {
            mSelectedNode = m_selNode;
        }

        // sets the 'rubberband' for line-selection
        public void selectWithLine(Vector3 m_StartPoint, Vector3 m_EndPoint) 
        {
            mStartSel = m_StartPoint;
            mEndSel = m_EndPoint;
            mLinesSelected = false;
        }
    }
}
