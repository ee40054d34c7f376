/*
 * Exercises the engine singleton in five areas. Checks cover the name lookup that feeds shader
 * parameters, extension loading, the shipped settings file, the logger, and the render-state
 * manager's GL toggles and matrix reset. Only the extension and GL-state tests go through the
 * fixture's GL thread; the name lookups, settings and logging run on the test thread. Each test
 * that changes shared singleton state restores it before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Thread = System.Threading.Thread;
using Tao.OpenGl;
using Xunit;
using ZenriRel.Base;
using ZenriRel.Graphics;
using ZenriRel.Math;

namespace ZenriRel.Tests
{
    [Collection("GL")]
    public class EngineTests
    {
        private readonly GlFixture gl;

        public EngineTests(GlFixture gl)
        {
            this.gl = gl;
        }

        [Fact]
        public void ServesShaderValuesByName()
        {
            EngineCore core = EngineCore.Instance;
            RenderStateManager rsm = core.mRenderStateManagerContent;
            // Both access paths must give the one shared engine object.
            Assert.Same(core, Singleton<EngineCore>.Instance);

            // Same rather than Equal: the lookup hands out the render-state manager's live
            // matrices, so later changes to them are seen by anyone holding the result.
            Assert.Same(rsm.mModelMatrixContent, core.getMatrix4x4("modelmatrix"));
            Assert.Same(rsm.mViewMatrixContent, core.getMatrix4x4("viewmatrix"));
            Assert.Same(rsm.mProjMatrixContent, core.getMatrix4x4("projectionmatrix"));
            Assert.Same(rsm.mPrevViewMatrixContent, core.getMatrix4x4("prevviewmatrix"));
            Assert.Same(rsm.mNormalMatrixContent, core.getMatrix3x3("normalmatrix"));

            List<Light> lights = core.mCurrentVisibleLightsContent;
            try
            {
                var first = new OmindirectionalLight(new Vector3(1, 2, 3), new Vector3(1, 1, 1), 1, 10);
                var second = new OmindirectionalLight(new Vector3(4, 5, 6), new Vector3(1, 1, 1), 1, 10);
                core.mCurrentVisibleLightsContent = new List<Light> { first, second };
                // lightposition resolves to the first visible light's own position object,
                // ignoring the second light.
                Assert.Same(first.mPositionContent, core.getVector3("lightposition"));
                core.mCurrentVisibleLightsContent = new List<Light>();
                // With no visible lights the lookup throws ArgumentOutOfRangeException instead of
                // falling back to a default.
                Assert.Throws<ArgumentOutOfRangeException>(() => core.getVector3("lightposition"));
            }
            finally
            {
                core.mCurrentVisibleLightsContent = lights;
            }

            // The pause gives the timer a positive elapsed time to measure at the next step.
            Thread.Sleep(5);
            core.mTimerContent.step();
            Assert.True(core.mTimerContent.getElapsedTime() > 0);
            // elapsedtime is the timer's elapsed value divided by 1,000,000; for example 5,000,000
            // gives 5.
            Assert.Equal(core.mTimerContent.getElapsedTime() / 1000000f, core.getVector("elapsedtime"));

            // Unknown names fall back to defaults: 0.5 for a float, a fresh Matrix4x4 for a
            // matrix, and a zero vector for a Vector3.
            Assert.Equal(0.5f, core.getVector("nosuchname"));
            // The name is capitalised unlike "viewmatrix", and the result is expected to equal a
            // fresh Matrix4x4.
            Assert.Equal(new Matrix4x4().array, core.getMatrix4x4("ViewMatrix").array);
            Vector3 none = core.getVector3("nosuchname");
            Assert.Equal(new float[] { 0, 0, 0 }, new[] { none.x, none.y, none.z });
        }

        [Fact]
        public void LoadsOnlyExtensionsTheDriverHas()
        {
            gl.Run(() =>
            {
                // Needs a current context, so it runs on the GL thread; true only for an extension
                // the driver offers.
                Assert.True(EngineCore.Instance.loadExtension("GL_EXT_framebuffer_object"));
                Assert.False(EngineCore.Instance.loadExtension("GL_XYZ_no_such_extension"));
            });
        }

        [Fact]
        public void ReadsShippedSettingsAndRefusesBadFullscreen()
        {
            // The default constructor reads the shipped settings file, and these are the values
            // that file is expected to hold.
            Settings settings = new SettingsFile().readSettings();
            Assert.Equal(800, settings.width);
            Assert.Equal(600, settings.height);
            Assert.False(settings.fullScreen);
            Assert.Equal(0, settings.FSAA);
            Assert.Equal(1, settings.roomsPerSide);
            Assert.Null(settings.roomModel);

            string file = Path.Combine(Path.GetTempPath(), "tengine-settings-" + Guid.NewGuid().ToString("N") + ".xml");
            // Every attribute is present, but fullscreen="1" is the value that makes readSettings
            // throw a FormatException.
            File.WriteAllText(file, "<Settings><Display width=\"1\" height=\"1\" fullscreen=\"1\" FSAA=\"0\" roomsPerSide=\"1\" /></Settings>");
            try
            {
                Assert.Throws<FormatException>(() => new SettingsFile(file).readSettings());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LoggerWritesPrintedLinesToTheLogFile()
        {
            // A fresh tag keeps lines from earlier runs in the same log file from satisfying the
            // check.
            string tag = Guid.NewGuid().ToString("N");
            EngineCore.Instance.logger.printLine("line " + tag);
            EngineCore.Instance.logger.printLines(new[] { "first " + tag, "second " + tag });

            string text;
            // FileShare.ReadWrite lets this read open the log while a writer still has it open.
            using (var stream = new FileStream("CyveNia.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }
            // The three lines must appear together and in order, each ended by
            // Environment.NewLine.
            Assert.Contains("line " + tag + Environment.NewLine + "first " + tag + Environment.NewLine + "second " + tag + Environment.NewLine, text);
        }

        [Fact]
        public void StateCallsReachGlAndLoadIdentitiesResetsMatrices()
        {
            RenderStateManager rsm = EngineCore.Instance.mRenderStateManagerContent;
            gl.Run(() =>
            {
                bool depthMask;
                bool[] colorMask = new bool[4];
                int value;

                // Each state call is checked by reading the state back from GL, so it must run in
                // the fixture's context.
                rsm.disableColorAndZWrite();
                Gl.glGetBooleanv(Gl.GL_DEPTH_WRITEMASK, out depthMask);
                Gl.glGetBooleanv(Gl.GL_COLOR_WRITEMASK, colorMask);
                Assert.False(depthMask);
                Assert.Equal(new bool[4], colorMask);
                rsm.enableColorAndZWrite();
                Gl.glGetBooleanv(Gl.GL_DEPTH_WRITEMASK, out depthMask);
                Gl.glGetBooleanv(Gl.GL_COLOR_WRITEMASK, colorMask);
                Assert.True(depthMask);
                Assert.Equal(new[] { true, true, true, true }, colorMask);

                // Front culling enables GL_CULL_FACE; back culling only switches the mode, and
                // disableCulling turns the capability off.
                rsm.enableFrontFaceCulling();
                Gl.glGetIntegerv(Gl.GL_CULL_FACE_MODE, out value);
                Assert.True(Gl.glIsEnabled(Gl.GL_CULL_FACE));
                Assert.Equal(Gl.GL_FRONT, value);
                rsm.enableBackfaceCulling();
                Gl.glGetIntegerv(Gl.GL_CULL_FACE_MODE, out value);
                Assert.Equal(Gl.GL_BACK, value);
                rsm.disableCulling();
                Assert.False(Gl.glIsEnabled(Gl.GL_CULL_FACE));

                // Blending uses the source-alpha and one-minus-source-alpha factors.
                rsm.enableBlending();
                Assert.True(Gl.glIsEnabled(Gl.GL_BLEND));
                Gl.glGetIntegerv(Gl.GL_BLEND_SRC, out value);
                Assert.Equal(Gl.GL_SRC_ALPHA, value);
                Gl.glGetIntegerv(Gl.GL_BLEND_DST, out value);
                Assert.Equal(Gl.GL_ONE_MINUS_SRC_ALPHA, value);
                rsm.disableBlending();
                Assert.False(Gl.glIsEnabled(Gl.GL_BLEND));
            });

            Matrix4x4[] matrices = { rsm.mModelMatrixContent, rsm.mViewMatrixContent, rsm.mProjMatrixContent,
                rsm.mPrevModelMatrixContent, rsm.mPrevViewMatrixContent, rsm.mPrevProjMatrixContent };
            foreach (Matrix4x4 m in matrices)
            {
                // Changes a scale entry and a translation entry of each matrix, so a reset that
                // leaves any matrix untouched would fail below.
                m[12] = 7;
                m[0] = 2;
            }
            // A fresh Matrix4x4 is the reference, so loadIdentities must leave each of the six
            // matrices equal to one.
            rsm.loadIdentities();
            foreach (Matrix4x4 m in matrices)
            {
                Assert.Equal(new Matrix4x4().array, m.array);
            }
        }
    }
}
