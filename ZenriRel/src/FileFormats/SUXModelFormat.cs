/*
 * Builds a drawable model by reading a binary model file front to back through one BinaryReader: a
 * header, then as many material instances as the header counts, then a 32-bit LOD count and that
 * many LODs. Materials are registered in the engine-wide material manager, and the model keeps the
 * entries it looks up there by name. After construction, the draw methods and the bounds getters
 * each select one LOD by index.
 */
using System;
using System.IO;

using ZenriRel.Base;
using ZenriRel.Graphics;
using ZenriRel.Physics;

namespace ZenriRel.FileFormats
{
    /// <summary>
    /// This class is a Constructor to import an SUXFileFormat 
    /// To use it: Take a look at the example model.
    /// Draw the imported Thing by calling draw()
    /// </summary>	
      
    public class SUXModelFormat : Model
    {
      
        
        #region Constructor / Deconstructor
        /// <summary>
        /// A logger must be passed, since every step writes to it; a missing file is logged and
        /// reported as a SystemException before any stream is opened.
        /// </summary>
        public SUXModelFormat(string m_fileName, Logger m_log)
        {
            this.mLogger = m_log;
            
            m_log.printLine("------------------------------------------");
            m_log.printLine("Starting loading: " + m_fileName);
            m_log.printLine("------------------------------------------");

            
			FileInfo info = new FileInfo(m_fileName);
			
			if(!info.Exists)
			{
				m_log.printLine("Model: " + m_fileName +" does not exist");
				throw new SystemException("Model: "+m_fileName+ " does not exist");
			}
						
			FileStream modfile = new FileStream(m_fileName, FileMode.Open, FileAccess.Read);
			BinaryReader binreader = new BinaryReader(modfile);

			try
			{
				// Only a SystemException from the header reader is rewrapped to add the file name;
				// other exception types pass through unchanged.
				try
				{
                    head = SUXHeader.headerFromBinaryReader(binreader, m_log);
				}
				catch(SystemException )
				{
					throw new SystemException("error reading model file: " + m_fileName);
				}
			           
				m_log.printLine("File Header successfully loaded");
				m_log.printLine("------------------------------------------");
			
                /***********************/
                // Materialien einlesen
                /***********************/
      
                mMaterials = new Material[head.materialcountContent];
			
                m_log.printLine("------------------------------------------");
				m_log.printLine("loading " + head.materialcountContent + " materials");
				for(int i = 0; i < head.materialcountContent; i++)
				{
                    // Each instance is inserted into the shared material manager, and the slot is
                    // then filled by looking up its name there, so the model refers to whatever
                    // that manager holds under the name.
                    SUXMaterialInstance materialInstance = SUXMaterialInstance.materialInstanceFromBinaryReader(binreader, m_log);
                    Singleton<EngineCore>.Instance.matMgrContent.insertValue(materialInstance);
                    mMaterials[i] = Singleton<EngineCore>.Instance.matMgrContent.getValue(materialInstance.nameContent);
			
					m_log.printLine("------------------------------------------");		
				}
				m_log.printLine( head.materialcountContent + " materials successfully loaded");
				m_log.printLine("------------------------------------------");

                /**********/
                //Lods lesen
                /**********/
				lodcount = binreader.ReadInt32();

				m_log.printLine("------------------------------------------");
				m_log.printLine("loading " + lodcount + " lods");

				// The LOD count is read straight after the last material, so the header's material
				// count must match the file or every later read is misaligned.
				lods = new SUXLod[lodcount];
				for(int i = 0; i < lodcount; i++)
				{
					lods[i] = SUXLod.lodFromBinaryReader(binreader, m_log);
					m_log.printLine("------------------------------------------");
				}
			
				m_log.printLine(lodcount + " lods successfully loaded");
				m_log.printLine("------------------------------------------");
			}
			finally
			{
				// Closed also when a read fails, so the file is not left open.
				binreader.Close();
				modfile.Close();
			}
        }	
		#endregion

        public override Physics.BoundingBox getBoundingBox(int m_lodIndex)
        {
            // Only the upper bound is checked: with 3 LODs, index 3 is logged and throws, while a
            // negative index reaches the array and throws IndexOutOfRangeException.
            if (m_lodIndex > (lods.Length - 1))
            {
                Singleton<EngineCore>.Instance.logger.printLine("wrong lod chosen");
                throw new SystemException();
            }
            else
                return lods[m_lodIndex].mBoundingBoxContent;
        }

        /// <summary>
        /// Same index rule as getBoundingBox, returning the chosen LOD's bounding sphere radius
        /// instead.
        /// </summary>
        public override float getBoundingSphereRadius(int m_lodIndex)
        {
            if (m_lodIndex > (lods.Length - 1))
            {
                Singleton<EngineCore>.Instance.logger.printLine("wrong lod chosen");
                throw new SystemException();
            }
            else
                return lods[m_lodIndex].boundsphereradiusContent;
        }

       
        #region Members
        /// <summary>
        /// Kept after loading; the constructor takes the material count from it.
        /// </summary>
        private SUXHeader head;
		private int lodcount;
		/// <summary>
		/// Filled once by the constructor, which sizes it from lodcount, so the two always agree.
		/// </summary>
		private SUXLod[] lods;
		#endregion

        #region Rendering
        
        /// <summary>
        /// Unlike the bounds getters, an index past the last LOD draws nothing and raises no error;
        /// the model's material array is handed to the chosen LOD.
        /// </summary>
        public override void draw(int m_lod)
        {
            if(m_lod < lods.Length)
                lods[m_lod].draw(mMaterials);
        }

        /// <summary>
        /// Same as draw(int), but also passes the given effect on to the LOD.
        /// </summary>
        public override void draw(int m_lod, Effect effect)
        {
            if(m_lod < lods.Length)
                lods[m_lod].draw(mMaterials, effect);
        }

        /// <summary>
        /// Draws the chosen LOD without materials, skipping an index past the end in the same
        /// silent way.
        /// </summary>
        public override void drawGeometryOnly(int m_lod)
        {
            if(m_lod < lods.Length)
                lods[m_lod].drawGeometryOnly();
        }
        #endregion
    }
}
