using ZenriRel.Math;

/**
 * \namespace ZenriRel.Physics
 * 
 * \brief Contains the physics classes of the ZenriRel.
 */
namespace ZenriRel.Physics
{
    /** 
     * \class LineCollision
     * 
     * \brief Line collision class.
     * 
     * Line collision class used by oct engine in collision detection from game objects ...
     */
    public class LineCollision
    {
        ///< fraction of the colision.
        public float fraction;
        ///< end point of the line.
        public Vector3 mEnd;
        ///< startpoint of the line.
        public Vector3 mP1;
        ///< endpoint of the line.
        public Vector3 mP2;
        ///< true if starts out.
        public bool starts_out;
        ///< if all is solid.
        public bool all_solid;
        ///< too little?
        public bool too_little;
        ///< Planenormal.
        public Vector3 mPlaneNormal;
       

        /// Base constructor.
       public LineCollision()
        {
            // The start and end points are left unset here and stay zero vectors until assigned.
            reset();
        }

       /// Constructor. Create a new Linecollisionobect.
       /// @param m_p1  startpoint of the line.
       /// @param m_p2  endpoint of the line.
       public LineCollision(Vector3 m_p1,Vector3 m_p2)
       {
            // A fraction of 1 means the whole segment from mP1 to mP2 is travelled with no hit; a
            // hit lowers it toward 0.
            fraction=1f;
            // These defaults match reset(), so both constructors begin from the same no-collision
            // state.
            starts_out=true;
            all_solid=false;
            too_little=false;
            mP1=m_p1;
            mP2=m_p2;
            mPlaneNormal=new Vector3();
       }

        /// Reset the line variables.
        private void reset()
        {
            fraction=1f;
            starts_out=true;
            all_solid=false;
            too_little=false;
            mPlaneNormal=new Vector3();
        }
    }
}
