using System;
using ZenriRel.Base;

using ZenriRel.Graphics;
using ZenriRel.Physics;


namespace ZenriRel.FileFormats

{
    /**
     * \class Model
     * 
     * \brief Class of a Model.
     * 
     * A model in a CyveNia Engine is a 3d object. The Class contains virtual and shared functionion for all models.
     * 
     */
    public abstract class Model 
    {
        /// <summary>
        /// Both fields are left for derived models to fill; this class never assigns them.
        /// </summary>
        protected Material[] mMaterials;        ///< Array of the model materials.
        protected Logger mLogger;       ///< Poniter to the EngineCore Logger class.
        /// <summary>
        /// Only exposed for reading and never assigned in this class, so it stays null unless a
        /// derived class sets it some other way.
        /// </summary>
        private string mModelName;      ///< Name of the Model.

       

        /// Draws the model.
        /// @param m_lod the level of detail to draw
        abstract public void draw(int m_lod);

        /// Draws the model with the given effect.
        /// @param m_lod the level of detail to draw
        /// @param effect the effect we want to use for this object
        abstract public void draw(int m_lod,Effect effect);

        /// Draws only the geometry of the model.
        /// @param m_lod the level of detail to draw
        abstract public void drawGeometryOnly(int m_lod);

        /// Gets the boundingBox for the model.
        /// @param m_lodIndex the lodIndex of the model
        /// @return returns the boundingbox
        abstract public BoundingBox getBoundingBox(int m_lodIndex);

        /// Gets the bounding sphere radius for the model.
        /// @param m_lodIndex the lodIndex of the model
        /// @return returns the boundingsphereradius
        abstract public float getBoundingSphereRadius(int m_lodIndex);

        public string mModelNameContent
        {
            get{return mModelName;}
        }
    }
}
