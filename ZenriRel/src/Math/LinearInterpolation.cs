using System;
using System.Collections.Generic;
using Tao.OpenGl;
using ZenriRel.Base;

namespace ZenriRel.Math
{
    /// <summary>
    /// Linear Interpolation extends the basically abstract Interpolation class for Interpolating linear points.
    /// </summary>
    public class LinearInterpolation : Interpolation
    {

        /// <summary>
        /// Constructor which receives only Vector3 points, not time itself.
        /// Only really useful for animation eg. thus mainly used with Path2 constructor.
        /// </summary>
        /// <param name="m_Points"></param>
        public LinearInterpolation(List<Vector3> m_Points)
        {
            // Each input point gets the time i * 1,000,000, so three points sit at 0, 1,000,000
            // and 2,000,000.
            mPoints = new List<Vector4>();
            
            for (int i = 0; i < m_Points.Count; i++)
            {
                mPoints.Add(new Vector4(m_Points[i], (i * 1000000.0f)));
            }
            
        }

        /// <summary>
        /// Standard Constructor
        /// </summary>
        /// <param name="m_Points"></param>
        public LinearInterpolation(List<Vector4> m_Points)
        {
            // The list is kept by reference, so later changes by the caller also change this
            // interpolation.
            mPoints = m_Points;
        }

        /// <summary>
        /// is not implemented, doesnt make any sense to implement
        /// </summary>
        /// <param name="m_Point"></param>
        public override void addPoint(Vector3 m_Point)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// is not implemented, doesnt make any sense to implement
        /// </summary>
        /// <param name="m_Point"></param>
        public override void addPoint(Vector4 m_Point)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Interpolates for one 3D point according to the time within the Interpolation
        /// </summary>
        /// <param name="m_time"></param>
        /// <returns></returns>
        public override ZenriRel.Math.Vector3 interPolateTime(long m_time)
        {
            // A single point has no segment to interpolate, so it is returned for any time.
            if (mPoints.Count == 1)
            {
                return mPoints[0].toVector3();
            }

            int index = findAppropriatePoint(m_time);

            // An index of -1, or a point with no successor, means the time lies outside the path.
            if (index == -1 || mPoints.Count - 1 < index + 1)
            {
                EngineCore.Instance.logger.printLine("Time Exceeds maximum time in Interpolation");
                throw new SystemException("Time Exceeds maximum time in Interpolation");
            }



            Vector4 p1 = mPoints[index];
            Vector4 p2 = mPoints[index + 1];

            // Past the end time of the segment, an exception is thrown instead of extrapolating;
            // LinearPath catches it to stop the path.
            if (m_time > p2.w)
            {
                EngineCore.Instance.logger.printLine("End of Interpolation reached");
                throw new SystemException("End of Interpolation reached");
            }

            Vector3 returnPoint = new Vector3();

            float timeInterval = p2.w - p1.w;
            // For points at times 0 and 1,000,000, a time of 250,000 gives a factor of 0.25.
            float linearInterpFactor = (m_time - p1.w) / timeInterval;
      
            Vector3 t1 = p1.toVector3();
            Vector3 t2 = (p2.toVector3() - p1.toVector3());

            // The factor term reduces to the factor itself, so this is t1 + factor * (t2 - t1).
            returnPoint = t1 + (1.0f - (1.0f - linearInterpFactor)) * t2;
    


            return returnPoint;
        }

        /// <summary>
        /// Debug console to draw Interpolation
        /// </summary>
        public override void draw()
        {
            Gl.glDisable(Gl.GL_LIGHTING);

            Gl.glColor4f(0.0f, 0.0f, 1.0f, 1.0f);

            // A single point is drawn as a point, since a line strip needs two vertices.
            if (mPoints.Count == 1)
            {
                Gl.glPointSize(10.0f);

                Gl.glBegin(Gl.GL_POINTS);

                Gl.glVertex3fv(mPoints[0].toVector3().toFloatArray());

            }
            else
            {
                Gl.glLineWidth(10.0f);

                Gl.glBegin(Gl.GL_LINE_STRIP);

                for (int i = 0; i < mPoints.Count; i++)
                {

                    Gl.glVertex3fv(mPoints[i].toVector3().toFloatArray());

                }
            }

            Gl.glEnd();
            
        }
    }
}
