using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using ZenriRel.Math;

namespace InfoVis.Tree
{
    /// <summary>
    /// One hierarchy node: a position and sphere size from the layout, child and link maps keyed by
    /// id, and a rectangle for treemaps.
    /// </summary>
    public class TreeNode
    {
        // the id
        private int mId;
        // the name (has to be unique!)
        private string mName;
        // the calculated node position
        private Vector3 mPosition;
        // leaf indicator (for convenience)
        private bool mIsLeaf;
        // the map containing sub nodes
        private Dictionary<int, TreeNode> mSubNodes;
        // the map containing all adjacenct nodes (not sub nodes)
        private Dictionary<int, TreeNode> mAdjacents;
        // the level
        private int mLevel;
        // the node bounding container by its four corners
        private List<Vector3> mRectangle;
        // the sphere size, dependent on number of sub nodes
        private float mSphereSize;

        // standard constructor, but with given isLeaf indicator
        public TreeNode(int m_Id, string m_Name, bool m_IsLeaf)
        {
            mId = m_Id;
            mName = m_Name;
            mIsLeaf = m_IsLeaf;

            // The child map is always created, so leaves can take children and be searched.
            mSubNodes = new Dictionary<int, TreeNode>();

            mAdjacents = new Dictionary<int, TreeNode>();
            mSphereSize = 0.1f;
        }

        // another standard constructor, inits the tree node as a leaf
        public TreeNode(int m_Id, string m_Name)
        {
            mId = m_Id;
            mName = m_Name;
            mIsLeaf = true;

            // The child map is always created here, so addSubNode works on nodes that start as
            // leaves.
            mSubNodes = new Dictionary<int, TreeNode>();

            mAdjacents = new Dictionary<int, TreeNode>();
            mSphereSize = 0.1f;
        }

        public List<Vector3> mRectangleContent
        {
            get
            {
                return mRectangle;
            }
            set
            {
                mRectangle = value;
            }
        }

        public float mSphereSizeContent
        {
            get
            {
                return mSphereSize;
            }
            set
            {
                mSphereSize = value;
            }
        }

        public int mLevelContent
        {
            get
            {
                return mLevel;
            }
            set
            {
                mLevel = value;
            }
        }

        public int mIdContent
        {
            get
            {
                return mId;
            }
        }

        public string mNameContent
        {
            get
            {
                return mName;
            }
        }

        public Vector3 mPositionContent
        {
            get
            {
                return mPosition;
            }
            set
            {
                mPosition = value;
            }
        }

        public bool mIsLeafContent
        {
            get
            {
                return mIsLeaf;
            }
        }

        public Dictionary<int, TreeNode> mSubNodesContent
        {
            get
            {
                return mSubNodes;
            }
        }

        public Dictionary<int, TreeNode> mAdjacentsContent
        {
            get
            {
                return mAdjacents;
            }
        }

        // node-search by given id
        public bool searchNode(List<TreeNode> m_traversal, int m_Id)
        {
            // The path is added from the target up: m_traversal ends as [target, parent, ...,
            // this].
            if (mId == m_Id)
            {
                m_traversal.Add(this);
                return true;
            }
            else if (mIsLeaf)
            {
                return false;
            }
            else
            {
                foreach (TreeNode n in mSubNodes.Values)
                {
                    if (n.searchNode(m_traversal, m_Id))
                    {
                        // Keeps a node from being added twice when one list is reused across
                        // calls.
                        if (!m_traversal.Contains(this))
                        {
                            m_traversal.Add(this);
                        }
                        return true;
                    }
                }
                return false;
            }
        }

        // adds a new adjacent node to this node
        public void addAdjacent(TreeNode m_Node)
        {
            if (!mAdjacents.ContainsKey(m_Node.mIdContent))
            {
                mAdjacents.Add(m_Node.mIdContent, m_Node);
            }
        }

        // as the name says, subnode retrieval by a given index
        public TreeNode getSubNodeFromIndex(int index)
        {
            TreeNode subNode = null;
            // Only inner nodes look up a child here; the index is the child's position.
            if (!mIsLeaf)
            {
                if (mSubNodes.Count - 1 < index)
                {
                    subNode = null;
                }
                else
                {
                    subNode = mSubNodes.Values.ElementAt(index);
                }
            }

            return subNode;
        }

        // adds a new sub node
        public void addSubNode(TreeNode m_SubNode)
        {
            // Adding any child clears the leaf flag.
            if (mSubNodes.Count == 0 || !mIsLeaf)
            {
                mIsLeaf = false;
            }
            mSubNodes.Add(m_SubNode.mIdContent, m_SubNode);
        }

        // as the name (does not) say (but I hope it does what it has to), adds a new sub node somewhere into the tree structure
        public void addIntoSubNode(int m_Id, TreeNode m_SubNode)
        {
            // Checks direct children first and stops there; otherwise it recurses into every
            // branch.
            if (mSubNodes.ContainsKey(m_Id))
            {
                mSubNodes[m_Id].addSubNode(m_SubNode);
                return;
            }

            foreach (TreeNode n in mSubNodes.Values)
            {
                n.addIntoSubNode(m_Id, m_SubNode);
            }
        }

        // returns a tree node by a given id
        public TreeNode getSubNodeFromId(int m_Id)
        {
            TreeNode subNode;
            if (mSubNodes.TryGetValue(m_Id, out subNode))
            {
                return subNode;
            }
            else
            {
                foreach (TreeNode n in mSubNodes.Values)
                {
                    subNode = n.getSubNodeFromId(m_Id);
                    if (subNode != null)
                        return subNode;
                }
                return null;
            }
        }

        // draws the node, after that goes onto all sub nodes
        public void draw()
        {
            bool useBlackSpheres = false;
            int sphereDrawStyle = useBlackSpheres ? Glu.GLU_LINE : Glu.GLU_FILL;
            double radius = mSphereSize;

            Gl.glPushMatrix();
            Glu.GLUquadric quad = Glu.gluNewQuadric();

            try
            {
                Glu.gluQuadricDrawStyle(quad, sphereDrawStyle);
                Glu.gluQuadricNormals(quad, Glu.GLU_SMOOTH);
                float[] pos = mPosition.toFloatArray();
                Gl.glTranslatef(pos[0], pos[1], pos[2]);
                Glu.gluSphere(quad, radius, 40, 40);
            }
            finally
            {
                Glu.gluDeleteQuadric(quad);
            }

            Gl.glPopMatrix();

            // recursively draw nodes
            if (!mIsLeaf)
            {
                foreach (KeyValuePair<int, TreeNode> subNode in mSubNodes)
                {
                    subNode.Value.draw();
                }
            }
        }

        // ray pick for node selection
        public TreeNode rayPick(Vector3 p0, Vector3 ray)
        {
            Vector3 u = p0 - mPosition;
            float u_ = u * u;
            // Picks within 1.5 times the sphere radius. With a unit ray, (ray·u)² − (|u|² − R²) ≥
            // 0 means the ray line meets the enlarged sphere, including behind the ray origin.
            float o = (float)System.Math.Pow(mSphereSize * 1.5, 2d);
            float r = (float)System.Math.Pow(ray * u, 2d);
            float b = u_ - o;
            r -= b;

            if (r >= 0)
            {
                return this;
            }
                
            // Parents are tested before children, so a hit on a parent hides children inside it.
            if (mIsLeaf)
            {
                return null;
            }

            foreach (KeyValuePair<int, TreeNode> subNode in mSubNodes)
            {
                TreeNode result = subNode.Value.rayPick(p0, ray);
                if (result != null)
                {
                    return result;
                }
            }
            
            return null;
        }

        // generates the overall display list of nodes
        public void genDisplayList()
        {
            // Boxed nodes draw their outline as a closed loop; the children add their own outlines
            // inside it.
            if (mRectangle != null)
            {
                Gl.glBegin(Gl.GL_LINE_LOOP);
                foreach (Vector3 rectVertex in mRectangle)
                {
                    Gl.glVertex3fv(rectVertex.toFloatArray());
                }
                Gl.glEnd();
                if (!mIsLeaf)
                {
                    foreach (KeyValuePair<int, TreeNode> subNode in mSubNodes)
                    {
                        subNode.Value.genDisplayList();
                    }
                }
            }
            else
            {
                // Without a rectangle this ends a GL_LINES begun by the parent: the parent's
                // position then this one form an edge, so the root needs a rectangle.
                Gl.glVertex3fv(mPosition.toFloatArray());
                Gl.glEnd();
                if (!mIsLeaf)
                {
                    foreach (KeyValuePair<int, TreeNode> subNode in mSubNodes)
                    {
                        Gl.glBegin(Gl.GL_LINES);
                        Gl.glVertex3fv(mPosition.toFloatArray());
                        subNode.Value.genDisplayList();
                    }
                }
            }
        }

        // helper method for counting nodes per level
        public void enumerateSubNodes(int m_level, List<int> m_levelcount)
        {
            mLevel = m_level;
            // Levels are visited depth first; the first node seen at a new depth opens that
            // level's count.
            if (m_levelcount.Count == m_level)
            {
                m_levelcount.Add(1);
            }
            else
            {
                m_levelcount[mLevel]++;
            }
            if (!mIsLeaf)
            {
                foreach (KeyValuePair<int, TreeNode> subnode in mSubNodesContent)
                {
                    subnode.Value.enumerateSubNodes(m_level + 1, m_levelcount);
                }
            }
        }

        // sets the node bounding container to given rectangle
        public void setRectangeCoordinates(List<Vector3> m_Rectangle)
        {
            mRectangle = m_Rectangle;
        }
    }
}
