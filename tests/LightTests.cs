/*
 * Checks that a light array effect parameter copies the engine's visible lights, member by member,
 * into a Cg array of structs. The test compiles a small vertex program that declares a Light
 * struct and an unsized uniform array of it. It then swaps EngineCore's visible light list for one
 * directional and one omnidirectional light, calls setParameter, puts the old list back, and reads
 * each element's members from Cg. All GL and Cg calls run inside the fixture's Run callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tao.Cg;
using Xunit;
using ZenriRel.Base;
using ZenriRel.Graphics;
using ZenriRel.Math;

namespace ZenriRel.Tests
{
    /// <summary>
    /// Tests in the GL collection share one GlFixture and are not run in parallel with each other.
    /// </summary>
    [Collection("GL")]
    public class LightTests
    {
        private readonly GlFixture gl;

        public LightTests(GlFixture gl)
        {
            this.gl = gl;
        }

        [Fact]
        public void LightArrayParameterGetsEachVisibleLight()
        {
            gl.Run(() =>
            {
                string file = Path.Combine(Path.GetTempPath(), "zr_lights_vp.cg");
                File.WriteAllText(file, "struct Light { float3 mPosition; float3 mColor; float mEnergy; float mMaxDistance;"
                    + " float3 mDirection; float mLinearAttenuation; float mQuadraticAttenuation; };\nuniform Light lights[];\n");
                IntPtr program = Cg.cgCreateProgramFromFile(Effect.cgContext, Cg.CG_SOURCE, file, Effect.cgVertexProfile, null, null);
                IntPtr lights = Cg.cgGetNamedParameter(program, "lights");
                // Reads the current values of struct member name in array element i.
                Func<int, string, float[]> member = (i, name) =>
                    Cg.cgGetParameterValues(Cg.cgGetNamedStructParameter(Cg.cgGetArrayParameter(lights, i), name));

                // The list is shared engine state, so it is saved here and put back in the finally
                // block whatever setParameter does.
                List<Light> visible = EngineCore.Instance.mCurrentVisibleLightsContent;
                EngineCore.Instance.mCurrentVisibleLightsContent = new List<Light> {
                    new DirectionalLight(new Vector3(1, 2, 3), new Vector3(0.1f, 0.2f, 0.3f), 50, new Vector3(0, -1, 0), 2, 0.5f, 0.25f),
                    new OmindirectionalLight(new Vector3(4, 5, 6), new Vector3(0.4f, 0.5f, 0.6f), 3, 70) };
                try
                {
                    new LightArrayEffectParameter(lights, "lights").setParameter();
                }
                finally
                {
                    EngineCore.Instance.mCurrentVisibleLightsContent = visible;
                }

                Assert.Equal(new[] { 1f, 2, 3 }, member(0, "mPosition"));
                Assert.Equal(new[] { 0.1f, 0.2f, 0.3f }, member(0, "mColor"));
                // The directional constructor takes max distance third and energy fifth, so 50
                // lands in mMaxDistance and 2 in mEnergy.
                Assert.Equal(new[] { 2f }, member(0, "mEnergy"));
                Assert.Equal(new[] { 50f }, member(0, "mMaxDistance"));
                Assert.Equal(new[] { 0f, -1, 0 }, member(0, "mDirection"));
                Assert.Equal(new[] { 0.5f }, member(0, "mLinearAttenuation"));
                Assert.Equal(new[] { 0.25f }, member(0, "mQuadraticAttenuation"));

                Assert.Equal(new[] { 4f, 5, 6 }, member(1, "mPosition"));
                Assert.Equal(new[] { 0.4f, 0.5f, 0.6f }, member(1, "mColor"));
                Assert.Equal(new[] { 3f }, member(1, "mEnergy"));
                Assert.Equal(new[] { 70f }, member(1, "mMaxDistance"));
                // The omnidirectional light takes energy and then max distance (3, 70) and
                // supplies no direction or attenuation, so those members read zero.
                Assert.Equal(new[] { 0f, 0, 0 }, member(1, "mDirection"));
                Assert.Equal(new[] { 0f }, member(1, "mLinearAttenuation"));
                Assert.Equal(new[] { 0f }, member(1, "mQuadraticAttenuation"));
            });
        }
    }
}
