/*
 * Evaluates a cubic Hermite curve through at least three points whose w holds their time, and
 * draws it as a line strip. The constructors store the points, with Vector3 input spaced 1e6 time
 * units apart, then fill mNormals with tangents in groups of three. interPolateTime finds the
 * segment containing the time through findAppropriatePoint and blends its end points and tangents
 * with the Hermite basis.
 */
using System;
using System.Collections.Generic;
using ZenriRel.Base;
using Tao.OpenGl;

namespace ZenriRel.Math
{
    public class HermiteSplineInterpolation : Interpolation
    {
        protected List<Vector3> mNormals;

        public HermiteSplineInterpolation(List<Vector3> m_Points)
        {
            // computeNormals reads three consecutive points per group, so fewer than three cannot
            // work.
            if (m_Points.Count < 3)
            {
                EngineCore.Instance.logger.printLine("At least 3 Points are needed for Hermite Spline");
                throw new SystemException("At least 3 Points are needed for Hermite Spline");
            }
            mPoints = new List<Vector4>();
            for (int i = 0; i < m_Points.Count; i++)
            {
                // Point i gets time i*1e6: 0, 1,000,000, 2,000,000 and so on.
                mPoints.Add(new Vector4(m_Points[i], i*1e6f));
            }
            mNormals = new List<Vector3>();
            computeNormals();
        }

        public HermiteSplineInterpolation(List<Vector4> m_Points)
        {
            if (m_Points.Count < 3)
            {
                EngineCore.Instance.logger.printLine("At least 3 Points are needed for Hermite Spline");
                throw new SystemException("At least 3 Points are needed for Hermite Spline");
            }
            // The caller's list is stored by reference, so later changes to it change the curve
            // while mNormals stays as computed here.
            mPoints = m_Points;
            mNormals = new List<Vector3>();
            computeNormals();
        }

        /// <summary>
        /// Berechnet die Normalen in jedem Punkt und speichert sie
        /// in der Normalenliste.
        /// </summary>
        private void computeNormals()
        {
            // Each step reads points j, j+1 and j+2 and adds three tangents. The outer two
            // tangents of the group are the sum of its two edge vectors, normalized. When the
            // count is not a multiple of three, the last group is moved back so that it ends at
            // the last point; tangents past the last point go unused.
            for (int i = 0; i < mPoints.Count; i += 3)
            {
                // For example, with 5 points, i=0 gives j=0 and i=3 gives j=min(3,2)=2, so
                // mNormals ends with 6 entries.
                int j = System.Math.Min(i, mPoints.Count - 3);
                Vector3 prev = mPoints[j + 1].toVector3() - mPoints[j].toVector3();
                Vector3 next = mPoints[j + 2].toVector3() - mPoints[j + 1].toVector3();
                Vector3 normal = prev + next;
                normal.normalize();
                mNormals.Add(normal);

                // The middle tangent is the direction from the first to the third point.
                Vector3 normal2 = mPoints[j + 2].toVector3() - mPoints[j].toVector3();
                normal2.normalize();
                mNormals.Add(normal2);
                mNormals.Add(normal);
            }
        }

        public override void addPoint(Vector3 m_Point)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void addPoint(Vector4 m_Point)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override Vector3 interPolateTime(long m_time)
        {
            int i = findAppropriatePoint(m_time);
            // -1 means no pair of neighbouring points brackets the time.
            if ((i == -1) || (mPoints.Count - 1 < i + 1))
            {
                EngineCore.Instance.logger.printLine("Time Exceeds maximum time in Interpolation");
                throw new SystemException("Time Exceeds maximum time in Interpolation");
            }
            var iPoint1 = mPoints[i];
            var iPoint2 = mPoints[i + 1];

            if (m_time > iPoint2.w)
            {
                EngineCore.Instance.logger.printLine("End of Interpolation reached");
                throw new SystemException("End of Interpolation reached");
            }

            var erg = new Vector3();
            Vector3 p1 = iPoint1.toVector3();
            Vector3 p2 = iPoint2.toVector3();
            // Tangents are unit length and not scaled by dt, so they enter the blend at length one
            // whatever the segment's duration.
            Vector3 t1 = mNormals[i];
            Vector3 t2 = mNormals[i + 1];
            float dt = iPoint2.w - iPoint1.w;

            float t = m_time - iPoint1.w;
            // u runs from 0 at the segment start to 1 at its end; time 1,500,000 between 1,000,000
            // and 2,000,000 gives u=0.5.
            float u = t/dt;
            // Basis weights are 2u³−3u²+1 and −2u³+3u² for the points, u³−2u²+u and u³−u² for the
            // tangents; at u=0.5 they are 0.5, 0.5, 0.125 and −0.125.
            erg = ((p1*(2*(System.Math.Pow(u, 3)) - 3*(System.Math.Pow(u, 2)) + 1)) + (p2*(-2*(System.Math.Pow(u, 3)) + 3*(System.Math.Pow(u, 2)))) +
                   (t1*(System.Math.Pow(u, 3) - 2*(System.Math.Pow(u, 2)) + u)) + (t2*(System.Math.Pow(u, 3) - (System.Math.Pow(u, 2)))));
            return erg;
        }

        public override void draw()
        {
            Gl.glDisable(Gl.GL_LIGHTING);
                                     
            Gl.glLineWidth(10.0f);
            Gl.glColor4f(0.0f, 1.0f, 0.0f, 1.0f);
            Gl.glBegin(Gl.GL_LINE_STRIP);
            // Samples every 50,000 units from time 0 while below the last point's time, so three
            // Vector3 points (end 2,000,000) give 40 vertices; a first point later than 0 makes
            // interPolateTime throw.
            for (int i = 0; i < mPoints[mPoints.Count - 1].w; i += 50000)
            {
                Vector3 p = interPolateTime(i);
                Gl.glVertex3fv(p.toFloatArray());
            }
            Gl.glEnd();
        }
    }
}
