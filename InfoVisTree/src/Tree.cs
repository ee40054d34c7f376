using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using ZenriRel.Math;

namespace InfoVis.Tree
{
    /// <summary>
    /// Holds the node hierarchy and the cross links between nodes, and turns the links into bundled
    /// curves.
    /// </summary>
    public class Tree
    {

        // the top node containing all others
        private TreeNode mRootNode;

        // a list of source-target-relations
        private List<adjacencyPair> mAllAdjacencies;

        // a list that summarizes the number of nodes per level for easier traversal
        private List<int> mNodesPerLevel;

        // constructor, parameters: top tree node + adjacency list
        public Tree(TreeNode m_RootNode, List<adjacencyPair> m_AllAdjacencies)
        {
            mRootNode = m_RootNode;
            mAllAdjacencies = m_AllAdjacencies;
            mNodesPerLevel = new List<int>();
        }

        public List<int> mNodesPerLevelContent
        {
            get
            {
                return mNodesPerLevel;
            }
        }

        // getter methods for some private variables
        public TreeNode mRootNodeContent
        {
            get
            {
                return mRootNode;
            }
        }

        public List<adjacencyPair> mAllAdjacenciesContent
        {
            get
            {
                return mAllAdjacencies;
            }
            set
            {
                mAllAdjacencies = value;
            }
        }

        // helper method: adds new sub node to the sub structure
        public void addNode(int m_Id, TreeNode m_SubNode)
        {
            // A parent id that is found nowhere in the tree leaves the node unattached without any
            // error.
            if (mRootNode.mIdContent == m_Id)
            {
                mRootNode.addSubNode(m_SubNode);
            }
            else
            {
                mRootNode.addIntoSubNode(m_Id, m_SubNode);
            }
        }

        // computes actual 3d-positions of intermediate between source and target, influenced by control point weighting
        public void flattenControlPoints(float beta, bool varyingAlpha, bool colorDir)
        {
            Vector3 s, t;
            int numControlPoints;
            Vector3 controlPoint;
            Vector3 flattenedControlPoint;

            // reset former most control points value
            adjacencyPair.mostControlPoints = 0;

            foreach (adjacencyPair adj in mAllAdjacencies)
            {
                s = adj.start.mPositionContent;
                t = adj.end.mPositionContent;
                numControlPoints = adj.mControlPoints.Count;
                // Pairs with one control point or none keep their old flattened points and are
                // left out of the maximum.
                if (numControlPoints > 1)
                {
                    // first clear old weighted positions
                    adj.mFlattenedControlPoints.Clear();
                    for (int i = 0; i < adj.mControlPoints.Count; i++)
                    {
                        // linear weightings between actual position and linear interpolation
                        controlPoint = adj.mControlPoints[i].mPositionContent;
                        // beta = 1 follows the hierarchy points exactly and beta = 0 gives a
                        // straight line; with beta 0.5 and i = 1 of 3 points the result is halfway
                        // between the node and the midpoint of s and t.
                        flattenedControlPoint = (beta * controlPoint) + ((1 - beta) * (s + (((float)i / (numControlPoints - 1)) * (t - s))));
                        adj.mFlattenedControlPoints.Add(flattenedControlPoint);
                    }
                    // check for most control points
                    if (adj.mFlattenedControlPoints.Count > adjacencyPair.mostControlPoints)
                        adjacencyPair.mostControlPoints = adj.mFlattenedControlPoints.Count;
                }
            }
            // sort the adjacency list for drawing shorter adjacency splines first
            mAllAdjacencies.Sort(delegate(adjacencyPair a1, adjacencyPair a2)
            {
                return a1.mFlattenedControlPoints.Count.CompareTo(a2.mFlattenedControlPoints.Count);
            });

            // build display list
            foreach (adjacencyPair adj in mAllAdjacencies)
            {
                // Every pair rebuilds its list, so this needs a current GL context, and display
                // list ids are not freed here.
                adj.buildDisplayList(varyingAlpha, colorDir);
            }
        }

        // enumerates all nodes per level
        public void enumerateLevels()
        {
            // Appends to mNodesPerLevel without clearing it, so it should run only once per tree.
            mRootNode.mLevelContent = 0;
            mNodesPerLevel.Add(1);
            foreach (KeyValuePair<int, TreeNode> kvp in mRootNode.mSubNodesContent)
            {
                kvp.Value.enumerateSubNodes(1, mNodesPerLevel);
            }
        }

        // loads a tree structure from a specific file
        public static Tree loadFromFile(string fileURI)
        {
            // The file is locked against other readers until the streams are closed, which they
            // are also when a line fails to parse.
            FileStream fileStream = new FileStream(fileURI, FileMode.Open, FileAccess.Read, FileShare.None);
            StreamReader streamReader = new StreamReader(fileStream);

            Dictionary<int, TreeNode> treeNodes = new Dictionary<int,TreeNode>();
            List<adjacencyPair> adjacencyPairs = new List<adjacencyPair>();

            try
            {
                string line;
                // Node lines ("id name") end at an "inheritance" line; a missing marker makes ReadLine
                // return null and Equals throw.
                while (!(line = streamReader.ReadLine()).Equals("inheritance"))
                {
                    string[] fields = line.Split(' ');
                    int tmpId = int.Parse(fields[0]);
                    treeNodes.Add(tmpId, new TreeNode(tmpId, fields[1]));
                }
                // Parent-child lines end at an "adjacency" line; pairs naming unknown ids are skipped.
                while (!(line = streamReader.ReadLine()).Equals("adjacency"))
                {
                    string[] fields = line.Split(' ');
                    int parentId = int.Parse(fields[0]);
                    int childId = int.Parse(fields[1]);
                
                    TreeNode parent, child;
                    treeNodes.TryGetValue(parentId, out parent);
                    if (parent == null)
                        continue;
                
                    treeNodes.TryGetValue(childId, out child);
                    if (child == null)
                        continue;

                    // A child given twice under the same parent throws in Dictionary.Add.
                    parent.addSubNode(child);
                }
                // Link lines run until the end of the file or an empty line; links to unknown ids are
                // dropped.
                while ((line = streamReader.ReadLine()) != null && !line.Equals(""))
                {
                    string[] fields = line.Split(' ');
                    int startId = int.Parse(fields[0]);
                    int endId = int.Parse(fields[1]);

                    adjacencyPair adj = new adjacencyPair();
                    TreeNode startNode, endNode;
                    if (treeNodes.TryGetValue(startId, out startNode) && treeNodes.TryGetValue(endId, out endNode))
                    {
                        startNode.addAdjacent(endNode);
                        adj.start = startNode;
                        adj.end = endNode;
                        adjacencyPairs.Add(adj);
                    }
                }
            }
            finally
            {
                streamReader.Close();
                fileStream.Close();
            }

            TreeNode rootNode;
            // The root must have id 0; otherwise the tree gets a null root.
            treeNodes.TryGetValue(0, out rootNode);

            return new Tree(rootNode, adjacencyPairs);
        }
    }
}
