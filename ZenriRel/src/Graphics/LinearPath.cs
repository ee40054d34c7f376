using System;
using System.Collections.Generic;
using System.Linq;
using ZenriRel.Math;

namespace ZenriRel.Graphics
{
    /// <summary>
    /// LinearPath allows for linear animation paths
    /// </summary>
    public class LinearPath
    {
        private Interpolation mInterpolation;
        private Vector3 mLastPos;

        /// <summary>
        /// Once set, interpolation stops and the last position is returned until the flag is
        /// cleared.
        /// </summary>
        private bool endOfCurve;

        /// <summary>
        /// Empty constructor
        /// </summary>
        public LinearPath()
        {
            mInterpolation = new LinearInterpolation(new List<Vector4>());
            // With no points, interPolateTime returns null because endOfCurve is true.
            mLastPos = null;

            endOfCurve = true;
        }

        /// <summary>
        /// Constructor receives Vector3 list
        /// </summary>
        /// <param name="m_Points"></param>
        public LinearPath(List<Vector3> m_Points)
        {

            mLastPos = new Vector3();

            endOfCurve = false;
            mInterpolation = new LinearInterpolation(m_Points);

        }

        /// <summary>
        /// Standard Constructor
        /// </summary>
        /// <param name="m_Points"></param>
        public LinearPath(List<Vector4> m_Points)
        {
            // This constructor leaves endOfCurve false and mLastPos null, so a time out of range
            // at the first call returns null.
            mInterpolation = new LinearInterpolation(m_Points);

        }

        /// <summary>
        /// Interpolate for one 3D point according to time
        /// </summary>
        /// <param name="m_time"></param>
        /// <returns></returns>
        public Vector3 interPolateTime(long m_time)
        {

            if (!endOfCurve)
            {

                // The interpolation signals the end of the path by throwing SystemException; that
                // is caught here and turned into a stop.
                try
                {

                    mLastPos = mInterpolation.interPolateTime(m_time);

                    return mLastPos;

                }
                catch (SystemException e)
                {
                    endOfCurve = true;
                }
            }
            // After the end, the position freezes at the last point that was computed
            // successfully.
            return mLastPos;


        }

        /// <summary>
        /// Debug console to draw a linear path.
        /// </summary>
        public void draw()
        {

            mInterpolation.draw();

        }

        /// <summary>
        /// Adds point to the Interpolation, Vector3 version
        /// </summary>
        /// <param name="m_Point"></param>
        public void addPoint(Vector3 m_Point)
        {

            // LinearInterpolation throws on addPoint, so this always throws with the
            // interpolations built here.
            mInterpolation.addPoint(m_Point);

        }

        /// <summary>
        /// Adds point to the Interpolation, Vector4 version
        /// </summary>
        /// <param name="m_Point"></param>
        public void addPoint(Vector4 m_Point)
        {

            mInterpolation.addPoint(m_Point);

        }

        /// <summary>
        /// Removes point from Interpolation
        /// </summary>
        /// <param name="m_Point"></param>
        public void removePoint(Vector4 m_Point)
        {
            // Removal uses Vector4 equality, so the point must match exactly for anything to be
            // removed.
            mInterpolation.mPointsContent.Remove(m_Point);
        }

        /// <summary>
        /// calculates end time for the overall Interpolation
        /// </summary>
        /// <returns></returns>
        public long calculateEndTime()
        {
            // This reads the w time of the last point; an empty list throws.
            return (long)mInterpolation.mPointsContent[mInterpolation.getNumberOfPoints() - 1].w;
        }

        /// <summary>
        /// EndOfCurve Property allows write and read access
        /// </summary>
        public bool mEndOfCurveContent
        {
            get { return endOfCurve; }
            set { endOfCurve = value; }
        }
    }
}
