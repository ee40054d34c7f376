using System;

using Tao.OpenGl;

using ZenriRel.Math;
using ZenriRel.Graphics;
using ZenriRel.Physics;
using ZenriRel.Base;

namespace ZenriRel.Graphics
{
    /// <summary>
    /// Holds the engine-side matrices, camera and tone-mapping values, and wraps raw OpenGL state
    /// calls. The GL calls act on whatever context is current.
    /// </summary>
    public class RenderStateManager
    {
        /* our matrices for the render path */
        private Matrix4x4 mViewMatrix, mProjMatrix, mModelMatrix;
        private Matrix4x4 mPrevViewMatrix, mPrevProjMatrix, mPrevModelMatrix;
        private Matrix3x3 mNormalMatrix;
        private Vector3 mCameraPosition;
        private Vector3 mEntityPosition;

        /// <summary>
        /// Starts at 0.5 so tone mapping has a mid value before any luminance has been measured.
        /// </summary>
        private float mAdaptedLum;
        private float mLastLum;

        private float mCameraHeight;
        private float mMiddleGray;
        private float mBloomScale;
        private float mAmbientTerm;
        private float mRunningTime;
        /// <summary>
        /// class constructor
        /// initialises all the objects
        /// </summary>
        public RenderStateManager()
        {
            mModelMatrix = new Matrix4x4();
            mViewMatrix = new Matrix4x4();
            mProjMatrix = new Matrix4x4();
            mNormalMatrix = new Matrix3x3();
            mCameraPosition = new Vector3();
            mPrevModelMatrix = new Matrix4x4();
            mPrevViewMatrix = new Matrix4x4();
            mPrevProjMatrix = new Matrix4x4();
            mAdaptedLum = 0.5f;
            mEntityPosition = new Vector3();

            // Start values for middle gray, bloom scale and ambient term; the setters below can
            // overwrite them.
            mMiddleGray = 0.4f;
            mBloomScale = 3.0f;
            mAmbientTerm = 0.1f;
        }

        /// <summary>
        /// Gets or sets the running time.
        /// </summary>
        /// <value>The running time.</value>
        public float mRunningTimeContent
        {
            get { return mRunningTime; }
            set { mRunningTime = value; }
        }
        /// <summary>
        /// Calculates the height.
        /// </summary>
        /// <returns></returns>
        public float computeCameraHeigth()
        {
            // This is the straight-line distance between camera and entity, not only the vertical
            // difference.
            Vector3 heigth = mCameraPosition - mEntityPosition;
            return heigth.length;
        }
        /// <summary>
        /// Gets or sets the height of the camera.
        /// </summary>
        /// <value>The height of the camera.</value>
        public float mCameraHeightContent
        {
            get { return mCameraHeight; }
            set { mCameraHeight = value; }
        }
        /// <summary>
        /// Sets the color of the clear color buffer.
        /// </summary>
        /// <param name="r">The r.</param>
        /// <param name="g">The g.</param>
        /// <param name="b">The b.</param>
        /// <param name="a">The a.</param>
        public void setClearColorBufferColor(float r, float g, float b, float a)
        {
            Gl.glClearColor(r, g, b, a);
        }

        /// <summary>
        /// Sets the depth value.
        /// </summary>
        /// <param name="depth">The depth.</param>
        public void setClearDepthValue(double depth)
        {
            Gl.glClearDepth(depth);
        }

        /// <summary>
        /// Clears the color buffer.
        /// </summary>
        public void clearColorBuffer()
        {
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
        }

        /// <summary>
        /// Clears the depth buffer.
        /// </summary>
        public void clearDepthBuffer()
        {
            Gl.glClear(Gl.GL_DEPTH_BUFFER_BIT);
        }

        /// <summary>
        /// Clears the depth buffer and color buffer.
        /// </summary>
        public void clearColorAndDepthBuffer()
        {
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
        }

        public void clearColorDepthStencilBuffer()
        {
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT |Gl.GL_STENCIL_BUFFER_BIT);
        }
        /// <summary>
        /// Clears the stencil buffer.
        /// </summary>
        public void clearStencilBuffer()
        {
            Gl.glClear(Gl.GL_STENCIL_BUFFER_BIT);
        }

        /// <summary>
        /// Enables the depth test.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void enableDepthTest(Int32 mode)
        {
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            // mode must be a GL comparison constant such as GL_LESS; the test is enabled before
            // the function is set.
            Gl.glDepthFunc(mode);
        }

        /// <summary>
        /// Disables the depth test.
        /// </summary>
        public void disableDepthTest()
        {
            Gl.glDisable(Gl.GL_DEPTH_TEST);
        }

        /// <summary>
        /// Disables the Z-write.
        /// </summary>
        public void disableZWrite()
        {
            // Depth testing keeps running; only writes to the depth buffer stop.
            Gl.glDepthMask(false);
        }

        /// <summary>
        /// Enables the Z-write.
        /// </summary>
        public void enableZWrite()
        {
            Gl.glDepthMask(true);
        }

        /// <summary>
        /// color channels are not write permited
        /// </summary>
        public void disableColorWrite()
        {
            Gl.glColorMask(false,false, false, false);
        }

        /// <summary>
        /// enables color channels for write
        /// </summary>
        public void enableColorWrite()
        {
            Gl.glColorMask(true, true, true, true);
        }

        /// <summary>
        /// disables color and z write
        /// </summary>
        public void disableColorAndZWrite()
        {
            //forbids writing to Z buffer
            Gl.glDepthMask(false);
            //color channels are not write permited
            Gl.glColorMask(false, false, false, false);
        }


        /// <summary>
        /// enables color and z write
        /// </summary>
        public void enableColorAndZWrite()
        {
            //allows writing to Z buffer
            Gl.glDepthMask(true);
            //color channels are write permited
            Gl.glColorMask(true, true, true, true);
        }

        /// <summary>
        /// cull polygon facing the backside
        /// </summary>
        public void enableBackfaceCulling()
        {
            // Choosing the face comes before enabling culling, so culling never starts with a
            // stale face setting.
            Gl.glCullFace(Gl.GL_BACK);
            Gl.glEnable(Gl.GL_CULL_FACE);
        }

        /// <summary>
        /// cull polygon facing the frontside
        /// </summary>
        public void enableFrontFaceCulling()
        {
            Gl.glCullFace(Gl.GL_FRONT);
            Gl.glEnable(Gl.GL_CULL_FACE);
        }

        /// <summary>
        /// disables culling
        /// </summary>
        public void disableCulling()
        {
            Gl.glDisable(Gl.GL_CULL_FACE);
        }

        /// <summary>
        /// enables the stencil test
        /// </summary>
        public void enableStencilTest()
        {
            Gl.glEnable(Gl.GL_STENCIL_TEST);
        }
        /// <summary>
        /// enables a two sided stencil test
        /// </summary>
        public void enableTowSidedStencilTest()
        {
            // This needs the EXT_stencil_two_side extension; GL_STENCIL_TEST must also be enabled
            // separately for it to take effect.
            Gl.glEnable(Gl.GL_STENCIL_TEST_TWO_SIDE_EXT);
        }

        /// <summary>
        /// sets the stencil function to always pass with reference zero
        /// </summary>
        public void setStencilToZero()
        {
            // ~0 is an all-ones mask, so every stencil bit takes part in the always-passing
            // comparison.
            Gl.glStencilFunc(Gl.GL_ALWAYS, 0, ~0);
        }

        /// <summary>
        /// prepares for ambient pass
        /// </summary>
        public void prepareForAmbientPass()
        {
        }

        /// <summary>
        /// sets stencil operations for shadow volume testing
        /// </summary>
        public void setStencilOpsForShadowVolume()
        {
            // Z-pass shadow volume setup with two-sided stencil. Back faces decrement and front
            // faces increment when the depth test passes. The wrap variants keep the counter from
            // clamping at 0 or at the maximum.
            Gl.glEnable(Gl.GL_STENCIL_TEST);
            Gl.glEnable(Gl.GL_STENCIL_TEST_TWO_SIDE_EXT);
            // Ops, mask and func apply only to the face chosen by glActiveStencilFaceEXT, so each
            // face needs its own full set.
            Gl.glActiveStencilFaceEXT(Gl.GL_BACK);
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_DECR_WRAP_EXT);
            // -1 is all bits set, so every stencil bit can be written.
            Gl.glStencilMask(-1);
            Gl.glStencilFunc(Gl.GL_ALWAYS, 0, ~0);
            Gl.glActiveStencilFaceEXT(Gl.GL_FRONT);
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_INCR_WRAP_EXT);
            Gl.glStencilMask(-1);
            Gl.glStencilFunc(Gl.GL_ALWAYS, 0, ~0);

        }

        public void enableBlending()
        {
            Gl.glEnable(Gl.GL_BLEND);
            // Standard alpha blending: the result is src * alpha + dst * (1 - alpha).
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
        }

        public void disableBlending()
        {
            Gl.glDisable(Gl.GL_BLEND);
        }

        /// <summary>
        /// load gl identities(modelview and projection only)
        /// </summary>
        public void loadGLIdentities()
        {
            // Leaves GL_PROJECTION as the current matrix mode on return.
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
        }

        /// <summary>
        /// load engine identities
        /// </summary>
        public void loadIdentities()
        {
            // Resets only the engine-side copies; the GL matrix stack is not touched.
            mModelMatrix.loadIdentity();
            mViewMatrix.loadIdentity();
            mProjMatrix.loadIdentity();
            mPrevModelMatrix.loadIdentity();
            mPrevViewMatrix.loadIdentity();
            mPrevProjMatrix.loadIdentity();
        }

        /// <summary>
        /// load model identity
        /// </summary>
        public void loadModelIdentity()
        {
            mModelMatrix.loadIdentity();
        }

        // utility methods
        #region accessors
        /// <summary>
        /// returns the middle gray
        /// </summary>
        /// <value>The middle gray.</value>
        public float mMiddleGrayContent
        {
            get { return mMiddleGray; }
            set { mMiddleGray = value; }
        }

         /// <summary>
        /// returns the bloom scale
         /// </summary>
         /// <value>The bloom scale content.</value>
        public float mBloomScaleContent
        {
            get { return mBloomScale; }
            set { mBloomScale = value; }
        }

         /// <summary>
        /// returns the ambeint term
         /// </summary>
         /// <value>The ambient term content.</value>
        public float mAmbientTermContent
        {
            get { return mAmbientTerm; }
            set { mAmbientTerm = value; }
        }


        /// <summary>
        /// returns the model matrix
        /// </summary>
        /// <value>The model matrix content.</value>
        public Matrix4x4 mModelMatrixContent
        {
            get { return mModelMatrix; }
        }

        /// <summary>
        /// returns the view matrix
        /// </summary>
        /// <value>The view matrix content.</value>
        public Matrix4x4 mViewMatrixContent
        {
            get { return mViewMatrix; }
        }

        /// <summary>
        /// returns the projection matrix
        /// </summary>
        /// <value>The proj matrix content.</value>
        public Matrix4x4 mProjMatrixContent
        {
            get { return mProjMatrix; }
        }

        /// <summary>
        /// returns the previous model matrix
        /// </summary>
        /// <value>The prev model matrix content.</value>
        public Matrix4x4 mPrevModelMatrixContent
        {
            get { return mPrevModelMatrix; }
        }

        /// <summary>
        /// returns the previous view matrix
        /// </summary>
        /// <value>The prev view matrix content.</value>
        public Matrix4x4 mPrevViewMatrixContent
        {
            get { return mPrevViewMatrix; }
        }

        /// <summary>
        /// returns the previous projection matrix
        /// </summary>
        /// <value>The prev proj matrix content.</value>
        public Matrix4x4 mPrevProjMatrixContent
        {
            get { return mPrevProjMatrix; }
        }

        /// <summary>
        /// returns the normal matrix
        /// </summary>
        /// <value>The normal matrix content.</value>
        public Matrix3x3 mNormalMatrixContent
        {
            get { return mNormalMatrix; }
        }

        /// <summary>
        /// returns the camera's position
        /// </summary>
        /// <value>The camera position content.</value>
        public Vector3 mCameraPositionContent
        {
            get { return mCameraPosition; }
        }

        /// <summary>
        /// returns the entity's caelestical position
        /// </summary>
        /// <value>The entity position content.</value>
        public Vector3 mEntityPositionContent
        {
            get { return mEntityPosition; }
        }

         /// <summary>
        /// returns the adapte dluminance
         /// </summary>
         /// <value>The adapted lum content.</value>
        public float mAdaptedLumContent
        {
            get { return mAdaptedLum; }
            set { mAdaptedLum = value; }
        }

        private float mLastLumContent
        {
            get { return mLastLum; }
            set { mLastLum = value; }
        }

        #endregion
    }
}
