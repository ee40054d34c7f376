/*
 * Turns one source–target link into a drawable curve. Tree.flattenControlPoints fills
 * mFlattenedControlPoints from the node path in mControlPoints. buildDisplayList then samples a
 * single Bézier of matching degree through those points, compiles the line strip into an OpenGL
 * display list and keeps the samples in mCurvePoints. intersectWithLine tests those samples
 * against a 2D selection segment and records the outcome in mSelected. The static
 * mostControlPoints is shared by all pairs and scales each curve's alpha, so it must hold the
 * largest count before any list is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using ZenriRel.Math;

namespace InfoVis.Tree
{
    public class adjacencyPair
    {
        public TreeNode start, end;
        public List<TreeNode> mControlPoints;
        public TreeNode lca;
        public List<Vector3> mFlattenedControlPoints;
        private int curveList;
        private float[] controlPoints;
        /// <summary>
        /// Largest flattened control-point count over all pairs; pairs at this maximum get the
        /// lowest alpha in buildDisplayList.
        /// </summary>
        public static int mostControlPoints;
        public List<Vector3> mCurvePoints;
        public bool mSelected;
        
        // standard constructor
        public adjacencyPair()
        {
            // Every construction sets the shared maximum back to zero, so it only holds a useful
            // value once Tree.flattenControlPoints recomputes it after the last pair is created.
            mostControlPoints = 0;
            mControlPoints = new List<TreeNode>();
            mFlattenedControlPoints = new List<Vector3>();
            mSelected = false;
        }

        // calculates the binomial coefficient
        private List<int> computeBinomialCoefficients(int numControlPoints)
        {
            // Returns C(n,k) for k = 0..n; e.g. n = 3: k=0 gives 6/6 = 1, k=1 gives 3·2/2 = 3, k=2
            // gives 3/1 = 3, k=3 runs neither loop and stays 1, so [1, 3, 3, 1].
            int n = numControlPoints;
            List<int> C = new List<int>();

            for (int k = 0; k <= n; ++k)
            {
                double nk = 1;
                // Multiplies n down to k+1, then divides by (n-k)!; in double, as the running
                // product overflows int from n = 13 on.
                for (int a = n; a >= k + 1; --a)
                {
                    nk *= a;
                }
                for (int b = n - k; b >= 2; --b)
                {
                    nk /= b;
                }
                C.Add((int)System.Math.Round(nk));
            }

            return C;
        }

        // computes a point of the bezier curve from its Bernstein polynomials
        private Vector3 computeBezierPoint(float u, int numControlPoints, List<Vector3> ctlrPts, List<int> coefficients)
        {
            // Each weight is C(n,k)·u^k·(1−u)^(n−k); at u = 0 only k = 0 keeps weight 1
            // (Math.Pow(0, 0) is 1), so the curve starts exactly on the first control point and
            // ends on the last at u = 1.
            int n = numControlPoints - 1;
            float blend;
            Vector3 tmpPoint = new Vector3();

            for (int k = 0; k < numControlPoints; ++k)
            {
                blend = coefficients[k] * (float) System.Math.Pow(u, k) * (float)System.Math.Pow((1 - u), (n - k));
                tmpPoint.x += ctlrPts[k].x * blend;
                tmpPoint.y += ctlrPts[k].y * blend;
                tmpPoint.z += ctlrPts[k].z * blend;
            }
            return tmpPoint;
        }

        // builds display lists for each adjacency's bounding
        public void buildDisplayList(bool varyingAlpha, bool colorDir)
        {
            controlPoints = new float[mFlattenedControlPoints.Count * 3];
            for (int i = 0; i < mFlattenedControlPoints.Count; i++)
            {
                controlPoints[3 * i] = mFlattenedControlPoints[i].toFloatArray()[0];
                controlPoints[3 * i + 1] = mFlattenedControlPoints[i].toFloatArray()[1];
                controlPoints[3 * i + 2] = mFlattenedControlPoints[i].toFloatArray()[2];
            }

            mCurvePoints = new List<Vector3>();
            curveList = Gl.glGenLists(1);
            Gl.glNewList(curveList, Gl.GL_COMPILE);
            Gl.glBegin(Gl.GL_LINE_STRIP);
            // Ten segments per control point, so MAX + 1 samples: four control points give 41.
            int MAX = mFlattenedControlPoints.Count * 10;
            // E.g. 4 control points against a maximum of 8 give 1 − 0.5 + 0.3 = 0.8.
            float alpha = 1 - ((float)mFlattenedControlPoints.Count / (float)mostControlPoints) + 0.3f;
            List<int> binomialCoeffs = computeBinomialCoefficients(mFlattenedControlPoints.Count - 1);
            for (int i = 0; i <= MAX; i++)
            {
                // In the gradient modes red rises from 0 to 1 as green falls, so the source end is
                // green and the target end red.
                if (varyingAlpha && colorDir) // green to red gradient
                {
                    Gl.glColor4f(0.0f + i * (1.0f / MAX), 1.0f - i * (1.0f / MAX), 0.0f, alpha);
                }
                else if (!varyingAlpha && colorDir)
                {
                    Gl.glColor3f(0.0f + i * (1.0f / MAX), 1.0f - i * (1.0f / MAX), 0.0f);
                }
                else if (varyingAlpha && !colorDir) // blue
                {
                    Gl.glColor4f(0.0f, 0.0f, 1.0f, alpha);
                }
                else if (!varyingAlpha && !colorDir)
                {
                    Gl.glColor3f(0.0f, 0.0f, 1.0f);
                }
               
                float u = (float) i / (float) MAX;
                Vector3 bezierPoint = computeBezierPoint(u, mFlattenedControlPoints.Count, mFlattenedControlPoints, binomialCoeffs);
                Gl.glVertex3fv(bezierPoint.toFloatArray());
                mCurvePoints.Add(bezierPoint);
            }
            Gl.glEnd();
            Gl.glDisable(Gl.GL_MAP1_VERTEX_3);
            Gl.glEndList();
        }

        // draws the display list
        public void drawDisplayList()
        {
            Gl.glCallList(curveList);
        }

        // is used for intersections of the bounding splines with the 'rubberband' within the selection process
        public bool intersectWithLine(Vector3 m_StartPoint, Vector3 m_End)
        {
            // perform linewise
            for (int i = 0; i < mCurvePoints.Count - 1; i++)
            {
                Vector3 A = mCurvePoints[i];
                Vector3 B = mCurvePoints[i + 1];

                // Uses x and y only: alpha is the crossing's fraction along A–B, beta its fraction
                // along the rubberband; for parallel segments the shared denominator is zero, the
                // float division yields infinity or NaN, and the range test fails.
                float alpha = ((m_End.x - m_StartPoint.x) * (A.y - m_StartPoint.y) - (m_End.y - m_StartPoint.y) * (A.x - m_StartPoint.x)) / ((m_End.y - m_StartPoint.y) * (B.x - A.x) - (m_End.x - m_StartPoint.x) * (B.y - A.y));
                float beta = ((B.x - A.x) * (A.y - m_StartPoint.y) - (B.y - A.y) * (A.x - m_StartPoint.x)) / ((m_End.y - m_StartPoint.y) * (B.x - A.x) - (m_End.x - m_StartPoint.x) * (B.y - A.y));
                
                // Strict bounds ignore touching at endpoints, and a curve with fewer than two
                // samples never matches.
                if (0 < alpha && alpha < 1 && 0 < beta && beta < 1)
                {
                    mSelected = true;
                    return true;
                }
            }
            mSelected = false;
            return false;
        }
    }
}
