/*
 * Runs frame buffer passes, the HDR luminance chain, the space sphere draw and VboObject addition.
 * The GL tests call prepare inside gl.Run, set the GL colour, draw passes between textures or
 * colour attachments, and copy the results into arrays. The assertions check those arrays after
 * Run returns. The engine state the tests touch, the adapted luminance and the model matrix, is
 * put back in finally blocks so later tests in the GL collection start alike.
 */
using System;
using System.IO;
using System.Linq;
using Thread = System.Threading.Thread;
using Tao.OpenGl;
using Xunit;
using ZenriRel.Base;
using ZenriRel.Graphics;
using ZenriRel.Math;

namespace ZenriRel.Tests
{
    /// <summary>
    /// With the Cg stand-in no program runs, so every pass draws its quad in the current GL colour
    /// through the fixed pipeline: the tests set that colour and look where it lands.
    /// </summary>
    [Collection("GL")]
    public class RenderPassTests
    {
        private readonly GlFixture gl;
        /// <summary>
        /// The engine-wide render state manager; changes made through it outlive the test.
        /// </summary>
        private readonly RenderStateManager rsm = EngineCore.Instance.mRenderStateManagerContent;

        public RenderPassTests(GlFixture gl)
        {
            this.gl = gl;
        }

        /// <summary>Loads the extensions and puts GL's matrices and clear colour to a known start.</summary>
        private void prepare()
        {
            EngineCore.Instance.loadAllExtensions();
            rsm.loadGLIdentities();
            rsm.setClearColorBufferColor(0, 0, 0, 0);
        }

        [Fact]
        public void FrameBufferObjectRendersPassIntoTexture()
        {
            // Room for the whole 64x64 RGBA texture, four bytes a pixel.
            byte[] pixels = new byte[64 * 64 * 4];
            byte[] saved = new byte[64 * 64 * 4];
            gl.Run(() =>
            {
                prepare();
                var fbo = new FrameBufferObject(64, 64);
                fbo.initForRendering(0);
                Gl.glColor3f(0, 1, 0);
                // Writes texture 1 from texture 0; a quarter of the 64-pixel side is 16 pixels.
                fbo.pingPong4Size(1, 0, "rendertoscreen");
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, fbo.textures[1]);
                Gl.glGetTexImage(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, pixels);

                // Red, so the pixel that saveLuminance writes differs from the green pass.
                Gl.glColor3f(1, 0, 0);
                // Texture 1 stays bound, so the second read sees it after the save.
                fbo.saveLuminance(1, 0);
                Gl.glGetTexImage(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, saved);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
                // Rendering is ended before the object is destroyed.
                fbo.deinitAfterRendering();
                fbo.destroy();
                Gl.glColor3f(1, 1, 1);
            });
            // the quarter-size pass fills the lower-left 16x16 pixels only
            Assert.Equal(new byte[] { 0, 255, 0, 255 }, pixel(pixels, 64, 15, 15));
            // Pixels outside the pass keep the clear colour set in prepare, alpha included.
            Assert.Equal(new byte[] { 0, 0, 0, 0 }, pixel(pixels, 64, 16, 16));
            Assert.Equal(new byte[] { 0, 0, 0, 0 }, pixel(pixels, 64, 16, 0));
            // saveLuminance writes the top-right pixel alone and clears nothing
            Assert.Equal(new[] { 64 * 64 - 1 }, Changed(pixels, saved));
        }

        [Fact]
        public void HdrLuminanceChainMeasuresAndAdapts()
        {
            // Saved so the finally block can restore the shared adapted luminance.
            float adapted = rsm.mAdaptedLumContent;
            float[] measured = new float[2];
            float first = 0, second = 0, immediate = 0;
            float[] before = new float[256 * 256 * 4], saved = new float[256 * 256 * 4];
            long firstStep = 0, step = 0;
            try
            {
                gl.Run(() =>
                {
                    prepare();
                    var hdr = new HDRFrameBufferObject(256, 256);
                    hdr.initForRendering(0);
                    Gl.glColor3f(0.25f, 0.5f, 0.75f);
                    // Each pass reads the previous target: 0 to 1, 1 to 2, 2 to 3, 3 to 2 and 2 to
                    // 3, so the final luminance ends in attachment 3, which is read next.
                    hdr.pingPong4Size(1, 0, "downsample");
                    hdr.pingPong64Px(2, 1, "toluminance");
                    hdr.pingPong16Px(3, 2, "iterativeluminance");
                    hdr.pingPong4Px(2, 3, "iterativeluminance");
                    hdr.pingPong1Px(3, 2, "finalluminance");
                    Gl.glReadBuffer(Gl.GL_COLOR_ATTACHMENT3_EXT);
                    // Reads two pixels of the red channel, which carries the 0.25 set above.
                    Gl.glReadPixels(0, 0, 2, 1, Gl.GL_RED, Gl.GL_FLOAT, measured);

                    Timer timer = EngineCore.Instance.mTimerContent;
                    // Two steps around one sleep make the elapsed time cover just that sleep, in
                    // microseconds.
                    timer.step();
                    Thread.Sleep(20);
                    timer.step();
                    firstStep = timer.getElapsedTime();
                    // Moves the adapted luminance toward the measured value by an amount that
                    // grows with the elapsed time.
                    hdr.computeAdaptedLuminance();
                    first = rsm.mAdaptedLumContent;
                    Thread.Sleep(20);
                    timer.step();
                    step = timer.getElapsedTime();
                    hdr.computeAdaptedLuminance();
                    second = rsm.mAdaptedLumContent;

                    Gl.glColor3f(0.75f, 0.5f, 0.25f);
                    // This pass sets the adapted luminance straight to its result, with no
                    // adaptation step.
                    hdr.pingPong1PxNoResize(2, 3, "finalluminance");
                    immediate = rsm.mAdaptedLumContent;

                    // The downsample target is read before and after saveLuminance; the read
                    // buffer stays on it for the second read.
                    Gl.glReadBuffer(Gl.GL_COLOR_ATTACHMENT1_EXT);
                    Gl.glReadPixels(0, 0, 256, 256, Gl.GL_RGBA, Gl.GL_FLOAT, before);
                    Gl.glColor3f(1, 0, 1);
                    hdr.saveLuminance(1, 0);
                    Gl.glReadPixels(0, 0, 256, 256, Gl.GL_RGBA, Gl.GL_FLOAT, saved);
                    hdr.deinitAfterRendering();
                    hdr.destroy();
                    Gl.glColor3f(1, 1, 1);
                });
            }
            finally
            {
                rsm.mAdaptedLumContent = adapted;
            }
            // the last pass draws exactly pixel (0,0)
            Assert.Equal(new[] { 0.25f, 0f }, measured);
            // The second interval must be positive and below 200 ms.
            Assert.InRange(step, 1, 200000);
            // adaptation starts from 0.5
            Assert.Equal(0.5f - 0.25f * (float)(1.0 - System.Math.Pow(0.97f, 60 * firstStep / 1000000f)), first, 5);
            // Each step closes 1 - 0.97^(60 dt) of the gap, with dt in seconds. For 20 ms that is
            // 1 - 0.97^1.2, about 0.036, which takes 0.5 to about 0.491.
            float expected = first + (0.25f - first) * (float)(1.0 - System.Math.Pow(0.97f, 60 * step / 1000000f));
            Assert.Equal(expected, second, 5);
            // The second step lands nearer the measured 0.25 than the first.
            Assert.True(System.Math.Abs(0.25f - second) < System.Math.Abs(0.25f - first));
            Assert.Equal(0.75f, immediate);
            Assert.Equal(new[] { 256 * 256 - 1 }, Changed(before, saved));
            // the textures keep alpha: the downsample target's cleared top-right pixel reads 0
            Assert.Equal(0f, before[256 * 256 * 4 - 1]);
        }

        [Fact]
        public void SpaceSphereDrawsWithDepthWritesRestoredAtItsPosition()
        {
            // A model file with a shadow volume material, which SpaceSphere loads.
            string file = ModelTests.WriteModel("tengine_sphere", "SUX____1", new[] { "effect \"zr_none\";", "shadowvolume;" });
            bool depthMask = false;
            float[] depth = new float[1];
            byte[] color = null;
            try
            {
                var sphere = new SpaceSphere(file);
                gl.Run(() =>
                {
                    // GL draws the cube (-0.5 to 0.5) untransformed over the middle, in front of
                    // the cleared depth 1, with the depth test on and writes allowed
                    prepare();
                    Gl.glViewport(0, 0, GlFixture.Size, GlFixture.Size);
                    foreach (int cap in new[] { Gl.GL_LIGHTING, Gl.GL_TEXTURE_2D, Gl.GL_CULL_FACE, Gl.GL_BLEND })
                        Gl.glDisable(cap);
                    Gl.glColor3f(1, 1, 1);
                    // The depth test, depth writes and a clear to depth 1 let the read-back show
                    // whether the sphere wrote depth.
                    rsm.enableDepthTest(Gl.GL_LESS);
                    rsm.enableZWrite();
                    rsm.setClearDepthValue(1);
                    rsm.clearColorAndDepthBuffer();
                    sphere.draw(new Vector3(5, 5, 5));
                    // The sphere is drawn twice. The model matrix ends as the second translation
                    // alone, not the sum (6, 7, 8), so each draw replaces it.
                    sphere.draw(new Vector3(1, 2, 3));
                    Gl.glGetBooleanv(Gl.GL_DEPTH_WRITEMASK, out depthMask);
                    Gl.glReadPixels(32, 32, 1, 1, Gl.GL_DEPTH_COMPONENT, Gl.GL_FLOAT, depth);
                    color = GlFixture.ReadPixel(32, 32);
                    rsm.disableDepthTest();
                });
                // Indices 12 to 14 of the column-major array hold the translation.
                Matrix4x4 expected = new Matrix4x4();
                expected[12] = 1;
                expected[13] = 2;
                expected[14] = 3;
                Assert.Equal(expected.array, rsm.mModelMatrixContent.array);
                // Depth writes are back on after the sphere's draw.
                Assert.True(depthMask);
                // drawn, but the depth buffer kept its cleared value
                Assert.Equal(new byte[] { 255, 255, 255, 255 }, color);
                Assert.Equal(1f, depth[0]);
            }
            finally
            {
                // Runs even on failure: resets the shared model matrix and removes the temp file.
                rsm.loadModelIdentity();
                File.Delete(file);
            }
        }

        [Fact]
        public void VboSumJoinsDataAndShiftsSecondIndices()
        {
            // The arguments are index, data, indexed flag and indices.
            var v1 = new VboObject(new[] { 0, 2, 5 }, new[] { 1f, 2f }, true, new[] { 0, 1, 2 });
            var v2 = new VboObject(new[] { 0, 1 }, new[] { 3f }, false, new[] { 1, 0 });
            VboObject sum = v1 + v2;
            // index: shifted by v1's last plus second index (5 + 2); indices: by v1's index count (3)
            Assert.Equal(new[] { 0, 2, 5, 7, 8 }, sum.indexContent);
            Assert.Equal(new[] { 1f, 2f, 3f }, sum.dataContent);
            // True although v2 is not indexed.
            Assert.True(sum.indexedContent);
            Assert.Equal(new[] { 0, 1, 2, 4, 3 }, sum.indicesContent);
            // v2 is left as it was, so a second sum gives the same
            Assert.Equal(new[] { 0, 1 }, v2.indexContent);
            Assert.Equal(new[] { 1, 0 }, v2.indicesContent);
        }

        // the indices of the pixels whose RGBA differ
        private static int[] Changed<T>(T[] before, T[] after)
        {
            // Works on any element type with Equals, so byte and float read-backs both fit; pixel
            // i covers elements 4i to 4i+3.
            return Enumerable.Range(0, before.Length / 4).Where(i => Enumerable.Range(i * 4, 4).Any(c => !before[c].Equals(after[c]))).ToArray();
        }

        private static byte[] pixel(byte[] image, int width, int x, int y)
        {
            byte[] result = new byte[4];
            // Rows are stored one after another from row 0, width pixels each. Pixel (15, 15) of a
            // 64-wide image starts at byte (15*64+15)*4 = 3900.
            Array.Copy(image, (y * width + x) * 4, result, 0, 4);
            return result;
        }
    }
}
