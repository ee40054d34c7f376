using ZenriRel.Math;
using Tao.OpenGl;

namespace ZenriRel.Graphics
{
    /**
     * \class Camera
     * 
     * \brief Camera class.
     *
     * Camera class. The camera represents your view into the world.
     *
     * 
     */
    public class Camera 
    {

        /// <summary>
        /// Small offset for an infinite far plane; setProjectionToInfinity below does not apply it.
        /// </summary>
        private static float INFINITY_PROJECTION_EPSILON=0.0001f;
       
        private float mFOV;     ///< FOV
        private float mAspectRatio;  ///< Aspectratio (Default 4:3)
        private float mNearPlane;   ///< Nearplane (Default 0.1)
        private float mFarPlane;    ///< Farplane  (Default 100.0)
        private Quaternion mOrientation; ///< orientation
        private Vector3 mPosition;       ///< position
        private Matrix4x4 mViewMatrix;   ///< View Matrix 
        private Matrix4x4 mProjMatrix;   ///< Projection Matrix


        /// Base constructor
        public Camera()
        {
            mFOV = 45f; ///<  Default fov is 45.

            mAspectRatio = 4.0f/3.0f; ///< Default Aspectratio is 4:3.

            mNearPlane = 0.1f; ///<  Default nearplane is 0.1.

            mFarPlane  = 100.0f;  ///< Default farplane is 100.0.

            mPosition =new Vector3();  ///< Default camera position in 0.0 0.0 0.0

            mOrientation =new Quaternion();  ///< Default Orientation of the camera, do not change.

            mViewMatrix=new Matrix4x4(); ///< View Matrix, needed 

            mProjMatrix=new Matrix4x4(); ///< Projection Matrix, needed.

        }

        public Quaternion mOrientationContent
        {
            get{
                return mOrientation;
            }
            set{
                mOrientation=value;
            }
        }
  
        public Vector3 mPositionContent
        {
            get {
                return mPosition;
            } 
            set {
                mPosition=value;
            }
        }

        public Matrix4x4 mViewMatrixContent
        {
            get { 
                return mViewMatrix; 
            } 
            set { 
                mViewMatrix = value; 
            }
        }

        public Matrix4x4 mProjMatrixContent
        {
            get { 
                return mProjMatrix; 
            } 
            set { 
                mProjMatrix = value; 
            } 
        }

       
        /// Sets the projection matrix.
        /// You have to call this function if the windowsize chances (OpenGl Feature).
        /// @param width the new width.
        /// @param height the new height.
        public void setProjection(int width, int height)
        {
	       // A zero height would divide by zero in the aspect ratio, so a minimized window is
	       // treated as one pixel high.
	       if (height == 0)
		       height = 1;

	        Gl.glViewport(0, 0, width, height);

	        // For example 800 x 600 gives 1.333, the same as the 4:3 default.
	        mAspectRatio = (float)width / (float)height;

	        updateProjMatrix();
        }
        
        
        /// Updates the projection matrix.
        /// You have to call this function after any change of the projection variables of the camera.
        public void updateProjMatrix()
        {
	       // Column-major perspective matrix in the gluPerspective layout, built from the
	       // cotangent of half the field of view (in degrees, so turned into radians first).
	       float fCotFovDiv2 = Utilities.fcotf(Utilities.degreesToRadians(mFOV / 2.0f));

	       mProjMatrix[0] =  fCotFovDiv2 / mAspectRatio;
	       mProjMatrix[5] =  fCotFovDiv2;
	       // With near 0.1 and far 100 this is -100.1 / 99.9, about -1.002, which maps view depth
	       // onto the -1..1 clip range.
	       mProjMatrix[10] = (mFarPlane + mNearPlane) / (mNearPlane - mFarPlane);
	       // Copies -z into w so the divide by w gives perspective.
	       mProjMatrix[11] = -1.0f;
	       mProjMatrix[14] = 2.0f * mNearPlane * mFarPlane / (mNearPlane - mFarPlane);
	       mProjMatrix[15] = 0.0f;
        }

        /// Applies a projection to infinity
        public void setProjectionToInfinity()
        {
            // Limit of the normal terms as the far plane goes to infinity: (f+n)/(n-f) tends to -1
            // and 2nf/(n-f) tends to -2n. The other elements are left as updateProjMatrix set
            // them, so call that first.
            mProjMatrix[10] = -1.0f;
            mProjMatrix[14] = (-2.0f * mNearPlane);
        }

        
        /// Resets the projection to a standard projection.
        public void setProjectionToNormal()
        {
            // Puts back only the two depth terms changed by setProjectionToInfinity, using the
            // current near and far planes.
            mProjMatrix[10] = (mFarPlane + mNearPlane) / (mNearPlane - mFarPlane);
            mProjMatrix[14] = 2.0f * mNearPlane * mFarPlane / (mNearPlane - mFarPlane);
        }

       
       /// Rotates the camera around the X-axis.
       /// Will be removed soon, use mOrientation.
       /// @param degrees
       public void rotateX(float degrees)
       {		
	       // The angle is negated because the orientation turns the view, which moves the world
	       // the opposite way to the camera.
	       mOrientation = mOrientation.applyRotationX(-degrees);
       }

      
       /// Rotates the camera around the Y-axis.
       /// Will be removed soon, use mOrientation.
       /// @param degrees
       public void rotateY(float degrees)
       {
	      mOrientation = mOrientation.applyRotationY(-degrees);
       }

       
        /// Rotates the camera around the Z-axis.
        /// Will be removed soon, use mOrientation.
        /// @param degrees
        public void rotateZ(float degrees)
        {
	       mOrientation = mOrientation.applyRotationZ(-degrees);
        }

       
        /// Rotates the camera around the position
        /// @param eye vector with eye values.
        /// @param at vector with at values.
        /// @param up vector with up values.
        public void lookAt(Vector3 eye, Vector3 at, Vector3 up)  
        {
	        mPosition.loadFromVector3(eye);
	
	        // The camera looks down its negative z axis, so z points from the target back to the
	        // eye. When eye equals at, or up is parallel to the view direction, the cross products
	        // below are zero.
	        Vector3 zaxis = eye - at;
	        zaxis.normalize();

            Vector3 yaxis;            
            Vector3 xaxis = Vector3.crossProduct(up, zaxis);
	        xaxis.normalize();

	        // Already unit length when the two axes are orthonormal; normalizing again limits
	        // rounding drift.
	        yaxis = Vector3.crossProduct(zaxis, xaxis);
	        yaxis.normalize();
        
	        mViewMatrix.loadFromVector3(xaxis, yaxis, zaxis);

	        // Translating by -eye after loading the rotation rows turns world positions into
	        // camera-relative ones.
	        mViewMatrix.applyTranslation(-eye);

	        // The orientation is taken from the finished view matrix so that a later
	        // updateViewMatrix rebuilds the same view.
	        mOrientation.loadFromMatrix4(mViewMatrix);
	        mOrientation.normalize();
        }

        
        /// Update the viewmatrix after a change of the camera
        public void updateViewMatrix()
        {
	        // Normalized first because the rotate calls let error build up in the quaternion over
	        // time.
	        mOrientation.normalize();
        	
	        // The view uses the inverse rotation; for a unit quaternion the inverse equals the
	        // conjugate, which is why normalizing comes first.
	        mViewMatrix.loadFromQuaternion(mOrientation.conjugate);
	        mViewMatrix.applyTranslation(-mPosition);
        }

    }
}
