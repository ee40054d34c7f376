using Tao.OpenGl;

namespace ZenriRel.FileFormats
{
    /// <summary>
    /// Base of every image the engine loads: the derived classes load the file and keep the
    /// handle of the GL texture it became.
    /// </summary>
    public abstract class Image
    {
        protected int glImageHandle;

        /// <summary>
        /// Name of the image, as given by the file that refers to it.
        /// </summary>
        public string id;

        public int glImageHandleContent
        {
            get { return glImageHandle; }
        }

        /// <summary>
        /// Binds the texture and sets the largest anisotropy the driver offers. The texture stays
        /// bound; unbindImageGl releases it.
        /// </summary>
        public void enableAnisotropicFiltering()
        {
            float maxAnisotropy;
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, glImageHandle);
            Gl.glGetFloatv(Gl.GL_MAX_TEXTURE_MAX_ANISOTROPY_EXT, out maxAnisotropy);
            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAX_ANISOTROPY_EXT, maxAnisotropy);
        }

        /// <summary>
        /// Leaves no texture bound.
        /// </summary>
        public static void unbindImageGl()
        {
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
        }
    }
}
