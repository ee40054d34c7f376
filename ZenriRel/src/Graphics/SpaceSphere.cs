/*
 * Draws a model, looked up by file name in the engine's model manager, at a position with depth
 * writes turned off, so the sphere does not write into the depth buffer and cannot hide geometry
 * drawn after it.
 */
using ZenriRel.Base;
using ZenriRel.Math;
using Matrix4x4=ZenriRel.Math.Matrix4x4;

namespace ZenriRel.Graphics
{
    public class SpaceSphere
    {
        private FileFormats.Model mSphereModel;
        private Matrix4x4 mModelMatrix;
        private Vector3 mPosition;

        public SpaceSphere(string fileName)
        {
            mPosition = new Vector3();
            mModelMatrix = new Matrix4x4();
            mSphereModel = EngineCore.Instance.modMgrContent.getValue(fileName);
        }

        public Vector3 mPositionContent
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        /// <summary>
        /// Rebuilds the model matrix as a pure translation to the given position; the parameterless
        /// draw reuses the last matrix built, and setting mPositionContent alone does not change
        /// it.
        /// </summary>
        public void draw(Vector3 m_position)
        {
            mPosition = m_position;
            mModelMatrix.loadIdentity();
            mModelMatrix.applyTranslation(mPosition);
            draw();
        }

        public void draw()
        {
            EngineCore.Instance.mRenderStateManagerContent.mModelMatrixContent.loadFromMatrix4(mModelMatrix);
            EngineCore.Instance.mRenderStateManagerContent.disableZWrite();
            mSphereModel.draw(0);
            // Depth writes are turned back on so later draws get the normal depth state.
            EngineCore.Instance.mRenderStateManagerContent.enableZWrite();
        }
    }
}
