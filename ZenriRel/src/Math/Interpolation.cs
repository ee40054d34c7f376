using System.Collections.Generic;

namespace ZenriRel.Math
{
    /// <summary>
    /// Base for interpolation along points whose w component is the time stamp of that point.
    /// </summary>
    public abstract class Interpolation
    {
        protected List<Vector4> mPoints;

        /// <summary>
        /// Interpoliert die Werte an der übergegebenen Stelle, und gibt das Ergebnis zurück.
        /// </summary>
        /// <param name="time">Zeit an der interpoliert werden soll.</param>
        /// <returns>Vector3 an der Interpolierten Stelle</returns>
        public abstract Vector3 interPolateTime(long time);

        /// <summary>
        /// Zeichnet einen Spline durch die angegeben Punkte
        /// </summary>
        public abstract void draw();


        public abstract void addPoint(Vector4 m_Point);
        public abstract void addPoint(Vector3 m_Point);

        /// <summary>
        /// Findet den korrekten Abschnitt einer Spline zu einem gegebenen Zeitpunkt
        /// </summary>
        /// <param name="m_time">Zeitpunkt</param>
        /// <returns>korrektes Intervall</returns>
        protected int findAppropriatePoint(long m_time)
        {
            for (int i = 0; i < mPoints.Count; i++)
            {
                // The last point cannot start a segment, because there is no i+1 after it.
                if (mPoints.Count == i + 1)
                {
                    return -1;
                }
                if (mPoints[i].w >= 0f)
                {
                    if (m_time >= mPoints[i].w && m_time <= mPoints[i + 1].w)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public int getNumberOfPoints()
        {
            return mPoints.Count;
        }

        public List<Vector4> mPointsContent
        {
            get { return mPoints; }
            set { mPoints = value; }
        }
    }
}
