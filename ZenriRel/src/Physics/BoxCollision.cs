/*
 * Extends a line collision with a bounding box stored beside its two endpoints.
 */
using ZenriRel.Graphics;
using ZenriRel.Math;

namespace ZenriRel.Physics
{
    public class BoxCollision : LineCollision
    {
        public BoundingBox mBox;

        /// <summary>
        /// The base constructor sets fraction to 1 and starts_out to true.
        /// </summary>
        public BoxCollision(Vector3 m_p1, Vector3 m_p2, BoundingBox m_Box) : base(m_p1,m_p2)
        {
            mBox = m_Box;
        }
    }
}
