/*
 * Uploads the engine's currently visible lights into a Cg array-of-structs shader parameter each
 * time setParameter runs. The array is resized to the number of lights, and each element is then
 * filled field by field from that light's cgLightStruct, with each field looked up by member name.
 * The parameter handle and name are fixed at construction, and disableParameter does nothing.
 */
using System;
using System.Collections.Generic;
using Tao.Cg;

using ZenriRel.Base;

namespace ZenriRel.Graphics
{
    public class LightArrayEffectParameter : EffectParameter
    {
        public cgLightStruct[] mEngineParam;

        public LightArrayEffectParameter(IntPtr m_param, string name)
        {
            this.mParam = m_param;
            this.mName = name;
            this.mEngineParam = null;
        }

        public override void setParameter()
        {
            List<Light> lightCollection = Singleton<EngineCore>.Instance.mCurrentVisibleLightsContent;
            int lightsInUse = lightCollection.Count;

            // The Cg array size follows the list on each call: with 3 visible lights it becomes 3
            // and elements 0 to 2 are filled; with none it becomes 0 and the loop does not run.
            Cg.cgSetArraySize(mParam, lightsInUse);
           

            for (int i = 0; i < lightsInUse; i++)
            {
                IntPtr paraElement;
                // Elements for which cgIsParameter is false are skipped without writing the log
                // line below.
                if (Cg.cgIsParameter(paraElement = Cg.cgGetArrayParameter(mParam, i)))
                {
                    // The struct is built once per light and only its fields are sent; the strings
                    // below must match the member names of the Cg struct.
                    cgLightStruct light = lightCollection[i].toCgLightStruct();

                    // set position of light
                    IntPtr paraLightPosition = Cg.cgGetNamedStructParameter(paraElement, "mPosition");
                    Cg.cgSetParameter3f(paraLightPosition, light.mPosition[0], light.mPosition[1], light.mPosition[2]);
                    // set color of light
                    IntPtr paraLightColor = Cg.cgGetNamedStructParameter(paraElement, "mColor");
                    Cg.cgSetParameter3f(paraLightColor, light.mColor[0], light.mColor[1], light.mColor[2]);
                    // set strength of light
                    IntPtr paraLightEnergy = Cg.cgGetNamedStructParameter(paraElement, "mEnergy");
                    Cg.cgSetParameter1f(paraLightEnergy, light.mEnergy);
                    // set distance of light
                    IntPtr paraLightMaxDistance = Cg.cgGetNamedStructParameter(paraElement, "mMaxDistance");
                    Cg.cgSetParameter1f(paraLightMaxDistance, light.mMaxDistance);
                    // set direction of light
                    IntPtr paraLightDirection = Cg.cgGetNamedStructParameter(paraElement, "mDirection");
                    Cg.cgSetParameter3f(paraLightDirection, light.mDirection[0], light.mDirection[1], light.mDirection[2]);
                    // set linear attenuation of light
                    IntPtr paraLightLinearAttenuation = Cg.cgGetNamedStructParameter(paraElement, "mLinearAttenuation");
                    Cg.cgSetParameter1f(paraLightLinearAttenuation, light.mLinearAttenuation);
                    // set quadratic attenuation of light
                    IntPtr paraLightQuadraticAttenuation = Cg.cgGetNamedStructParameter(paraElement, "mQuadraticAttenuation");
                    Cg.cgSetParameter1f(paraLightQuadraticAttenuation, light.mQuadraticAttenuation);


                    // Cg errors are checked once per element, after all seven fields have been
                    // set.
                    Effect.cgCheckError();

                    // Writes one log line per light on every call.
                    Singleton<EngineCore>.Instance.logger.printLine("tried to set " + i + " struct in " + mName + "Cg Parameter");
                }
            }
        }

        public override void disableParameter()
        {
            // unused
        }
    }
}
