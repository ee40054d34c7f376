/*
 * Extends the two-point line collision with a radius, which is stored as passed.
 */
using ZenriRel.Math;

namespace ZenriRel.Physics
{
    public class SphereCollision : LineCollision
    {
        public float mRadius;

        public SphereCollision(Vector3 m_p1, Vector3 m_p2, float radius)
            : base(m_p1, m_p2)
        {
            mRadius = radius;
        }
    }
}
