using System;
using Tao.DevIl;
using ZenriRel.Base;

namespace ZenriRel.FileFormats
{
    /// <summary>
    /// Bare bones description of an DevIL Library Image - supporting most file formats.
    /// </summary>
    public class DevIlImage : Image
    {
        int ilImageHandle;
        
        /// <summary>
        /// The constructor receives the name of the file and loads it using the DevIL library. The library is loaded as a dynamic lib.
        /// </summary>
        /// <param name="m_filename"></param>
        public DevIlImage(string m_filename)
        {
            // DevIL is initialised on every construction, with OpenGL as its renderer, before any
            // load.
            Il.ilInit();
            Ilu.iluInit();
            Ilut.ilutInit();
            Ilut.ilutRenderer(Ilut.ILUT_OPENGL);

            // Versions below these minimums are refused before any load is attempted.
            if (Il.ilGetInteger(Il.IL_VERSION_NUM) < 167 || Ilu.iluGetInteger(Ilu.ILU_VERSION_NUM) < 161 || Ilut.ilutGetInteger(Ilut.ILUT_VERSION_NUM) < 167)
            {
                throw new SystemException("DeviL not working");
            }

            //Generate and load the Image
            Il.ilGenImages(1, out ilImageHandle);
            Il.ilBindImage(ilImageHandle);
            if (!Il.ilLoadImage(m_filename))
            {
                Il.ilDeleteImages(1, ref ilImageHandle);
                throw new SystemException("Could not load image " + m_filename);
            }
            // The image is flipped vertically before upload so its rows match OpenGL's bottom-up
            // texture order.
            Ilu.iluFlipImage();
            // Creates a GL texture with mipmaps from the bound IL image; from here on the GL
            // handle alone is kept.
            glImageHandle = Ilut.ilutGLBindMipmaps();

            EngineCore.Instance.logger.printLine(m_filename + glImageHandle.ToString());
            //Free the IL Memory

            Il.ilDeleteImages(1, ref ilImageHandle);
        }

        /// <summary>
        /// Only used in collada file format construction.
        /// </summary>
        /// <param name="colladaImage"></param>
        /// <param name="nsmgr"></param>
        /// <returns></returns>
        public static DevIlImage imageFromXMLNode(System.Xml.XmlNode colladaImage, System.Xml.XmlNamespaceManager nsmgr)
        {
            // The namespace manager has to map the "colladans" prefix, or the lookup finds
            // nothing.
            string filename = colladaImage.SelectSingleNode("colladans:init_from", nsmgr).InnerText;
            DevIlImage returnImage = new DevIlImage(filename);
            returnImage.id = colladaImage.Attributes["id"].Value;

            return returnImage;
        }
    }
}
