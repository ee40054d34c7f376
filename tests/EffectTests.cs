/*
 * Writes a pair of throwaway Cg programs to the temp directory and has the engine's effect manager
 * load them by their shared base name. The test then enables and disables both programs and reads
 * back, through the Cg runtime, the values the engine bound to their parameters. Program reaches
 * the effect's private program handles by reflection, and Values reads a parameter, or one member
 * of a struct parameter. The engine singleton's visible lights and render-state matrices are
 * changed for the test, and the finally block puts them back and deletes the files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Tao.Cg;
using Xunit;
using ZenriRel.Base;
using ZenriRel.Graphics;
using ZenriRel.Math;

namespace ZenriRel.Tests
{
    [Collection("GL")]
    public class EffectTests
    {
        private readonly GlFixture gl;

        public EffectTests(GlFixture gl)
        {
            this.gl = gl;
        }

        /// <summary>The Cg program the effect keeps in the named field.</summary>
        private static IntPtr Program(Effect effect, string field)
        {
            // Reads a non-public instance field by name, so renaming that field in Effect makes
            // GetField return null and the test fail.
            return (IntPtr)typeof(Effect).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(effect);
        }

        /// <summary>The values the engine set on the program's parameter (or a member of it).</summary>
        private static float[] Values(IntPtr program, string name, string member = null)
        {
            IntPtr param = Cg.cgGetNamedParameter(program, name);
            // Struct parameters such as lightinfo0 need a second lookup to reach one member like
            // mEnergy.
            return Cg.cgGetParameterValues(member == null ? param : Cg.cgGetNamedStructParameter(param, member));
        }

        [Fact]
        public void LoadsProgramsAndSetsEngineValuesLightsAndSamplers()
        {
            // A unique base name, so stale programs from other runs cannot be found; the two files
            // get the _vp.cg and _fp.cg endings the manager is expected to load for it.
            string name = Path.Combine(Path.GetTempPath(), "effect" + Guid.NewGuid().ToString("N"));
            // One Light struct declared in both programs, so both can receive the same per-light
            // members.
            const string light = "struct Light { float3 mPosition; float3 mColor; float mEnergy; float mMaxDistance; " +
                "float3 mDirection; float mLinearAttenuation; float mQuadraticAttenuation; }; ";
            File.WriteAllText(name + "_vp.cg", light + "void main(uniform float4x4 modelmatrix, uniform float4x4 viewmatrix, uniform float3x3 normalmatrix, " +
                "uniform float3 lightposition, uniform float cameraheight, uniform int numlights, uniform Light lightinfo0, uniform Light lightinfo1) {}");
            File.WriteAllText(name + "_fp.cg", light + "void main(uniform sampler2D colormap, uniform sampler2D normalmap, uniform sampler2D velocitymap, " +
                "uniform float middlegray, uniform int numlights, uniform Light lightinfo0, uniform Light lightinfo1) {}");
            // Saved so the finally block can undo changes to shared engine state.
            var core = EngineCore.Instance;
            var lights = core.mCurrentVisibleLightsContent;
            var rsm = core.mRenderStateManagerContent;
            try
            {
                // a camera at (0, 0, 5) facing the origin moves the world by -5 along z; the model
                // halves x and moves to (1, 2, 3), so its normal matrix doubles x
                var camera = new Camera();
                // A camera at z = 5 facing the origin gives a view translation of -5 in entry 14,
                // which the viewmatrix check below expects.
                camera.lookAt(new Vector3(0, 0, 5), new Vector3(), new Vector3(0, 1, 0));
                rsm.mViewMatrixContent.loadFromMatrix4(camera.mViewMatrixContent);
                float[] model = { 0.5f, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 1, 2, 3, 1 };
                // Copied into the existing array rather than replacing it, so the matrix object
                // the engine serves by name stays the same one.
                Array.Copy(model, rsm.mModelMatrixContent.array, 16);
                // Halving x in the model gives an inverse-transpose that doubles x, so only entry
                // 0 of the identity normal matrix changes.
                rsm.mNormalMatrixContent[0] = 2;
                gl.Run(() =>
                {
                    // Called inside the GL context before any program is loaded through the
                    // manager.
                    Effect.checkCgProfiles(core.logger);
                    core.mCurrentVisibleLightsContent = new List<Light> {
                        new OmindirectionalLight(new Vector3(1, 2, 3), new Vector3(1, 1, 1), 4, 50),
                        new DirectionalLight(new Vector3(5, 6, 7), new Vector3(0, 1, 0), 100, new Vector3(0, 0, -1), 2, 0.1f, 0.01f),
                        // a third light: the programs declare only lightinfo0 and lightinfo1
                        new OmindirectionalLight(new Vector3(8, 9, 10), new Vector3(1, 1, 1), 1, 5) };
                    var effect = core.effMgrContent.getValue(name);
                    Assert.True(effect.enableVertexProgram());
                    // The texture names go to the fragment samplers in declaration order: colormap
                    // gets 11, normalmap 12, and velocitymap, with no name left, reads back as 0.
                    Assert.True(effect.enableFragmentProgram(new[] { 11, 12 }));
                    // The read-backs below come after both programs are disabled, so the set
                    // values must outlast the disable calls.
                    effect.disableFragmentProgram();
                    effect.disableVertexProgram();

                    IntPtr vp = Program(effect, "cgVertexProgram"), fp = Program(effect, "cgFragmentProgram");
                    Assert.Equal(model, Values(vp, "modelmatrix"));
                    Assert.Equal(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, -5, 1 }, Values(vp, "viewmatrix"));
                    Assert.Equal(new float[] { 2, 0, 0, 0, 1, 0, 0, 0, 1 }, Values(vp, "normalmatrix"));
                    // lightposition comes from the first visible light, at (1, 2, 3).
                    Assert.Equal(new[] { 1f, 2f, 3f }, Values(vp, "lightposition"));
                    Assert.Equal(new[] { core.getVector("cameraheight") }, Values(vp, "cameraheight"));
                    // numlights counts all three visible lights even though only two lightinfo
                    // parameters exist, and the third light causes no failure.
                    Assert.Equal(new[] { 3f }, Values(vp, "numlights"));
                    Assert.Equal(new[] { 4f }, Values(vp, "lightinfo0", "mEnergy"));
                    // The second light fills lightinfo1, so its position (5, 6, 7) shows up there.
                    Assert.Equal(new[] { 5f, 6f, 7f }, Values(vp, "lightinfo1", "mPosition"));

                    Assert.Equal(11, CgGl.cgGLGetTextureParameter(Cg.cgGetNamedParameter(fp, "colormap")));
                    Assert.Equal(12, CgGl.cgGLGetTextureParameter(Cg.cgGetNamedParameter(fp, "normalmap")));
                    Assert.Equal(0, CgGl.cgGLGetTextureParameter(Cg.cgGetNamedParameter(fp, "velocitymap")));
                    Assert.Equal(new[] { core.getVector("middlegray") }, Values(fp, "middlegray"));
                    Assert.Equal(new[] { 3f }, Values(fp, "numlights"));
                    Assert.Equal(new[] { 0f, 0f, -1f }, Values(fp, "lightinfo1", "mDirection"));

                    // A base name with no program files still yields an effect, with both handles
                    // left at zero.
                    var empty = core.effMgrContent.getValue(name + "none");
                    Assert.Equal(IntPtr.Zero, Program(empty, "cgVertexProgram"));
                    Assert.Equal(IntPtr.Zero, Program(empty, "cgFragmentProgram"));
                });
            }
            finally
            {
                core.mCurrentVisibleLightsContent = lights;
                // loadIdentities does not cover the normal matrix, so it is reset separately on
                // the next line.
                rsm.loadIdentities();
                rsm.mNormalMatrixContent.loadIdentity();
                File.Delete(name + "_vp.cg");
                File.Delete(name + "_fp.cg");
            }
        }
    }
}
