using System;
using System.Collections.Generic;
using Tao.OpenGl;
using ZenriRel.Base;

namespace ZenriRel.Math
{
    /// <summary>
    /// CatmullRom Interpolation class extends the abstract Interpolationclass, considering curves to be catmull rom curves
    /// </summary>
    public class CatmullRomSplineInterpolation : Interpolation
    {
        /// <summary>
        /// Constructor which receives only Vector3 points, not time itself.
        /// Only really useful for animation eg. thus mainly used with Path2 constructor.
        /// </summary>
        /// <param name="m_Points"></param>
        public CatmullRomSplineInterpolation(List<Vector3> m_Points)
        {
            mPoints = new List<Vector4>();

            for (int i = 0; i < m_Points.Count; i++)
            {
                if (i == 0)
                {

                    // A phantom point is mirrored before the first point, so the first segment has
                    // a p0; this needs at least two input points.
                    Vector4 firstPoint = new Vector4(m_Points[0] - (m_Points[1] - (m_Points[0])), -1.0f);

                    mPoints.Add(firstPoint);
                }

                // Point i is timed at i * 1,000,000; the phantom points sit at -1 and just after
                // the last time.
                mPoints.Add(new Vector4(m_Points[i], (i * 1000000.0f)));

                if (i == m_Points.Count - 1)
                {

                    // A phantom point is mirrored past the last point, so the last segment has a
                    // p3.
                    Vector4 lastPoint = new Vector4(m_Points[i] + (m_Points[i] - m_Points[i - 1]), (i * 1000000.0f) + 1.0f);

                    mPoints.Add(lastPoint);
                }
            }
        }

        /// <summary>
        /// Standard Constructor
        /// </summary>
        /// <param name="m_Points"></param>
        public CatmullRomSplineInterpolation(List<Vector4> m_Points)
        {
            mPoints = new List<Vector4>();

            for (int i = 0; i < m_Points.Count; i++)
            {
                if (i == 0)
                {

                    // The mirrored first point reflects the second point across the first, for
                    // example 2 * p0 - p1.
                    Vector4 firstPoint = new Vector4(m_Points[i] - (m_Points[i + 1] - m_Points[i]));
                    // The phantom point's w is set to one below the first time, since the
                    // subtraction above also mixes in w.
                    firstPoint.w = m_Points[i].w - 1.0f;
                    mPoints.Add(firstPoint);
                }

                mPoints.Add(m_Points[i]);

                if (i == m_Points.Count - 1)
                {

                    Vector4 lastPoint = new Vector4(m_Points[i] + (m_Points[i] - m_Points[i - 1]));
                    lastPoint.w = m_Points[i].w + 1.0f;
                    mPoints.Add(lastPoint);
                }
            }
        }

        /// <summary>
        /// NON WORKING NON TESTED! NEVER USE, DIVIDE BY SHUTTERSPEED WILL BE BROKEN(no real time)
        /// </summary>
        /// <param name="m_Point"></param>
        public override void addPoint(Vector3 m_Point)
        {
            // The trailing phantom point is overwritten with the new point, and a new phantom
            // point is appended after it.
            int i = mPoints.Count - 1;
            mPoints[i] = new Vector4(m_Point, mPoints[mPoints.Count - 2].w + 1000000.0f);

            Vector4 newPoint = new Vector4(mPoints[i] + (mPoints[i] - mPoints[i - 1]));
            newPoint.w = mPoints[i].w + 1.0f;
            mPoints.Add(newPoint);

        }
        /// <summary>
        /// NON WORKING NON TESTED! NEVER USE, DIVIDE BY SHUTTERSPEED WILL BE BROKEN(no real time)
        /// </summary>
        /// <param name="m_Point"></param>
        public override void addPoint(Vector4 m_Point)
        {
            int i = mPoints.Count - 1;
            mPoints[i] = m_Point;

            Vector4 newPoint = new Vector4(mPoints[i] + (mPoints[i] - mPoints[i - 1]));
            newPoint.w = mPoints[i].w + 1.0f;
            mPoints.Add(newPoint);
        }

        /// <summary>
        /// Interpolates for one 3D point according to the time within the Interpolation
        /// </summary>
        /// <param name="m_time"></param>
        /// <returns></returns>
        public override ZenriRel.Math.Vector3 interPolateTime(long m_time)
        {
            // The phantom points at both ends make p0 and p3 exist for every real segment.
            int index = findAppropriatePoint(m_time);

            if (index == -1 || mPoints.Count - 1 < index + 1)
            {
                EngineCore.Instance.logger.printLine("Time Exceeds maximum time in Interpolation ... stoppint at last Point");
                throw new SystemException("Time Exceeds maximum time in Interpolation");
            }

            // Index 0 is the leading phantom point, so a time that maps to index 0 fails here on
            // index - 1.
            Vector4 p0 = mPoints[index - 1];
            Vector4 p1 = mPoints[index];
            Vector4 p2 = mPoints[index + 1];
            // index + 2 is not covered by the check above; the trailing phantom point makes it
            // valid for the last real segment.
            Vector4 p3 = mPoints[index + 2];

            if (m_time > p2.w)
            {
                EngineCore.Instance.logger.printLine("End of Interpolation reached");
                throw new SystemException("End of Interpolation reached");
            }

            Vector3 returnPoint = new Vector3();

            Vector3 t0 = p0.toVector3();
            Vector3 t1 = p1.toVector3();
            Vector3 t2 = p2.toVector3();
            Vector3 t3 = p3.toVector3();

            float timeInterval = p2.w - p1.w;
            float catmullInterpFactor = (m_time - p1.w) / timeInterval;
            // A tension of 0.5 gives the standard Catmull-Rom spline; the weights go through t1 at
            // s = 0 and t2 at s = 1.
            float tau = 0.5f;
            float s = catmullInterpFactor;
            
            returnPoint = t0 *(-tau* System.Math.Pow(s,3) +2*tau* System.Math.Pow(s,2) - tau* s)
                                    + 
                         t1 * ((2-tau)* System.Math.Pow(s,3) + (tau-3)* System.Math.Pow(s,2) + 1)
                                    +
                         t2 * ((tau - 2)* System.Math.Pow(s, 3) + (3 - 2 * tau) * System.Math.Pow(s, 2) + tau * s)
                                    + 
                         t3 *(tau* System.Math.Pow(s,3) - tau* System.Math.Pow(s,2));
             
            return returnPoint;
        }


        /// <summary>
        /// Debug console to draw Interpolation
        /// </summary>
        public override void draw()
        {
            Gl.glDisable(Gl.GL_LIGHTING);
            //draw linestrip
            Gl.glLineWidth(10.0f);
            Gl.glColor4f(1.0f, 0.0f, 0.0f, 1.0f);
            Gl.glBegin(Gl.GL_LINE_STRIP);

            // The curve is sampled every 50,000 time units up to the last real point's time.
            for (int i = 0; i < mPoints[mPoints.Count - 2].w; i+=50000)
            {
                Vector3 point = interPolateTime(i);

                Gl.glVertex3fv(point.toFloatArray());
            }

            Gl.glEnd();
        }
    }
}
