using System;
using System.Runtime.InteropServices;
using Tao.OpenGl;
using ZenriRel.Base;

namespace ZenriRel.FileFormats
{
    /// <summary>
    /// Bare bones description of an EXR HDR Image.
    /// </summary>
    public class EXRImage : Image
    {
        private static int target = Gl.GL_TEXTURE_2D;

        /// <summary>
        /// The constructor receives the name of the file and loads it using the ILMs OpenEXR library. The library is loaded as a dynamic lib.
        /// </summary>
        /// <param name="fileName"></param>
        public EXRImage(string fileName)
        {
            int width,height;

            

            // The loader creates the GL texture itself and needs the device and rendering contexts
            // to do so. It returns 0 once the texture is made.
            if (readExr((fileName + "\0").ToCharArray(), out glImageHandle, EngineCore.Instance.hDCContent, EngineCore.Instance.hRCContent, out width, out height) != 0)
            {
                throw new SystemException("Could not load image " + fileName);
            }

            // Unit 0 is made active before binding so the new texture is attached to a known unit.
            Gl.glActiveTextureARB(Gl.GL_TEXTURE0_ARB);
            Gl.glBindTexture(target, glImageHandle);
            
            unbindImageGl();

        }

        /// <summary>
        /// Calls a native library that must be found at runtime; strings are passed as char arrays,
        /// which carry no terminating zero of their own.
        /// </summary>
        [DllImport("OpenEXR Loader.dll")]
        public static extern int readExr(char[] fileName, out int glImageHandle, IntPtr hDC, IntPtr hRC, out int dimx, out int dimy);
    }
}
