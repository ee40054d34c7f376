using System.Linq;
using ZenriRel.Base;
using ZenriRel.Math;
using ZenriRel.Graphics;

namespace ZenriRel.Graphics
{
    /// <summary>
    /// Abstract class for light sources in the engine
    /// </summary>
    public abstract class Light
    {
        /// <summary>
        /// Shared by every light type and copied into the GPU struct by toCgLightStruct; subclasses
        /// set these in their constructors.
        /// </summary>
        protected Vector3 mPosition;
        protected Vector3 mColor;
        protected float mEnergy;
        /// <summary>
        /// Passed through unchanged to the struct; no range is checked here.
        /// </summary>
        protected float mMaxDistance;
        /// <summary>
        /// Position Property allows reference read and write until the memory has been aligned and the light has to be validated.
        /// </summary>
        public Vector3 mPositionContent
        {
            get { return mPosition; }
            set { mPosition = value; }
        }


            /// <summary>
            /// Color Property allows reference read and write until the memory has been aligned and the light has to be validated.
            /// </summary>
        public Vector3 mColorContent
        {
            get { return mColor; }
            set { mColor = value; }
        }

        /// <summary>
        /// Energy Property allows reference read and write until the memory has been aligned and the light has to be validated.
        /// </summary>
        public float mEnergyContent
        {
            get { return mEnergy; }
            set { mEnergy = value; }
        }

        /// <summary>
        /// MaxDistance Property allows reference read and write until the memory has been aligned and the light has to be validated.
        /// </summary>
        public float mMaxDistanceContent
        {
            get { return mMaxDistance; }
            set { mMaxDistance = value; }
        }

        /// <summary>
        /// Returns the memory aligned struct to be sent to the GPU.
        /// </summary>
        /// <returns></returns>
        public abstract cgLightStruct toCgLightStruct();

    }

    /// <summary>
    /// Directional light source extends the baseclass Light
    /// </summary>
    public class DirectionalLight : Light
    {
        /// <summary>
        /// Only directional lights carry direction and attenuation; the omnidirectional struct
        /// fills these with zero values.
        /// </summary>
        private Vector3 mDirection;
        private float mLinearAttenuation;
        private float mQuadraticAttenuation;

        /// <summary>
        /// Constructor receives all needed parameters for a directional light as an input
        /// </summary>
        /// <param name="m_pos"></param>
        /// <param name="m_col"></param>
        /// <param name="m_maxDistance"></param>
        /// <param name="m_dir"></param>
        /// <param name="m_eng"></param>
        /// <param name="m_lin"></param>
        /// <param name="m_quad"></param>
        public DirectionalLight(Vector3 m_pos, Vector3 m_col, float m_maxDistance, Vector3 m_dir, 
                                float m_eng, float m_lin, float m_quad)
        {
            mPosition = m_pos;
            mColor = m_col;
            mMaxDistance = m_maxDistance;
            mDirection = m_dir;
            mEnergy = m_eng;
            mLinearAttenuation = m_lin;
            mQuadraticAttenuation = m_quad;
            
        }

        /// <summary>
        /// Direction Variable can only be retrieved and changed until the memory has been aligned and the light has to be validated.
        /// </summary>
        public Vector3 mDirectionContent
        {
            get { return mDirection; }
            set { mDirection = value; }
        }

        /// <summary>
        /// LinearAttenuation Variable can only be retrieved and changed until the memory has been aligned and the light has to be validated.
        /// </summary>
        public float mLinearAttenuationContent
        {
            get { return mLinearAttenuation; }
            set { mLinearAttenuation = value; }
        }

        /// <summary>
        /// QuadraticAttenuation Variable can only be retrieved and changed until the memory has been aligned and the light has to be validated.
        /// </summary>
        public float mQuadraticAttenuationContent
        {
            get { return mQuadraticAttenuation; }
            set { mQuadraticAttenuation = value; }
        }

        /// <summary>
        /// Aligns the memory correctly. Can only be called from within renderpipeline!
        /// </summary>
        /// <returns></returns>
        public override cgLightStruct toCgLightStruct()
        {
            // Every field of the struct is assigned before it is returned, since C# rejects
            // returning a partly assigned local struct.
            cgLightStruct lightStruct;

            // Vectors are turned into float arrays so the struct holds plain floats for the GPU.
            lightStruct.mPosition = mPosition.toFloatArray();
            lightStruct.mColor = mColor.toFloatArray();
            lightStruct.mEnergy = mEnergy;
            lightStruct.mMaxDistance = mMaxDistance;
            lightStruct.mDirection = mDirection.toFloatArray();
            lightStruct.mLinearAttenuation = mLinearAttenuation;
            lightStruct.mQuadraticAttenuation = mQuadraticAttenuation;

            return lightStruct;
        }

    
    
    }

    /// <summary>
    /// Ounidirectional light source extends the baseclass Light
    /// </summary>
    public class OmindirectionalLight : Light
    {


        /// <summary>
        /// Constructor receives all needed parameters for an omnidirectional light as an input
        /// </summary>
        /// <param name="m_pos"></param>
        /// <param name="m_col"></param>
        /// <param name="m_eng"></param>
        /// <param name="m_maxDistance"></param>
        public OmindirectionalLight(Vector3 m_pos, Vector3 m_col, float m_eng, float m_maxDistance)
        {
            mPosition = m_pos;
            mColor = m_col;
            mEnergy = m_eng;
            mMaxDistance = m_maxDistance;
            
        }
        /// <summary>
        /// Aligns the memory correctly. Can only be called from within renderpipeline!
        /// </summary>
        /// <returns></returns>
        public override cgLightStruct toCgLightStruct()
        {
            // The struct layout is the same for all lights, so fields an omnidirectional light
            // lacks still have to be filled.
            cgLightStruct lightStruct;

            lightStruct.mPosition = mPosition.toFloatArray();
            lightStruct.mColor = mColor.toFloatArray();
            lightStruct.mEnergy = mEnergy;
            lightStruct.mMaxDistance = mMaxDistance;
            // A default Vector3 stands in for direction, since this light has none.
            lightStruct.mDirection = new Vector3().toFloatArray();
            // Zero linear and quadratic attenuation is written for this light type.
            lightStruct.mLinearAttenuation = 0;
            lightStruct.mQuadraticAttenuation = 0;
   
            return lightStruct;
        }
    }
}
