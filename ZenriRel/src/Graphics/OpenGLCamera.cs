using Tao.OpenGl;

using ZenriRel.Math;
using ZenriRel.Physics;
using ZenriRel.Base;

namespace ZenriRel.Graphics
{
    /// <summary>
    /// camera with standard camera control settings
    /// </summary>
    public class OpenGLCamera
    {
        private Vector3 mCamPos;
        private Vector3 mFocusPoint;
        private int mHeight;
        private int mWidth;
        private float mAspectRatio;
        private bool mIsOrtho;

        /// <summary>
        /// sets eye point to standard position, fov to 50 and projection matrix accordingly
        /// </summary>
        /// <param name="m_Width">Width.</param>
        /// <param name="m_Height">Height.</param>
        /// <param name="m_isOrtho">if set to <c>true</c> [m_is ortho].</param>
        public OpenGLCamera(int m_Width, int m_Height, bool m_isOrtho)
        {
            mWidth = m_Width;
            mHeight = m_Height;
            // This is integer division, so for 800 by 600 mAspectRatio becomes 1. setView below
            // computes its own aspect ratio and never reads mAspectRatio.
            if (mHeight != 0)
                mAspectRatio = mWidth / mHeight;
            mIsOrtho = m_isOrtho;
            // The camera starts 20 units down the negative z axis and looks at the origin.
            mCamPos = new Vector3(0, 0, -20);
            mFocusPoint = new Vector3();
            setView();
        }

        public void setView()
        {
            Gl.glViewport(0, 0, mWidth, mHeight);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();

            // A height of 0 becomes 1 here, which avoids a zero divisor in the aspect ratio.
            // Glviewport above has already received the 0.
            if (mHeight == 0)
                mHeight = 1;
            //set perspective
            Glu.gluPerspective(50, mWidth / (float)mHeight, .01, 4000);

            // back to modelview matrix
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            // Leaves GL_MODELVIEW as the current mode, loaded with identity, for setCamera to
            // multiply into.
            Gl.glLoadIdentity();
        }

        public void setCamera()
        {
            // move camera & look in direction
            Glu.gluLookAt  ( mCamPos.x, mCamPos.y, mCamPos.z,
				mFocusPoint.x, mFocusPoint.y, mFocusPoint.z,
				0,1,0);
        }

        /// <summary>
        /// sets and gets the position of the camera
        /// </summary>

        public Vector3 mCamPosContent
        {
            get
            {
                return mCamPos;
            }
            set
            {
                mCamPos = value;
            }
        }

        /// <summary>
        /// sets and gets the focus point
        /// </summary>
        public Vector3 mFocusPointContent
        {
            get
            {
                return mFocusPoint;
            }
            set
            {
                mFocusPoint = value;
            }
        }

        /// <summary>
        /// sets and gets the height
        /// </summary>
        public int mHeightContent
        {
            get
            {
                return mHeight;
            }
            set
            {
                // Changing the size does not call setView, so the viewport stays as it was until
                // setView runs again.
                mHeight = value;
                if (mHeight != 0)
                    mAspectRatio = mWidth / mHeight;
            }
        }
        /// <summary>
        /// sets and gets the width
        /// </summary>
        public int mWidthContent
        {
            get
            {
                return mWidth;
            }
            set
            {
                mWidth = value;
                if (mHeight != 0)
                    mAspectRatio = mWidth / mHeight;
            }
        }
    }

}
