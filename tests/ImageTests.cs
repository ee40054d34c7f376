/*
 * Loads images through the engine's image manager on the GL thread and reads back the textures it
 * makes. WriteBmp produces a tiny uncompressed BMP with known colours. The first test checks
 * caching by path, refusal of an unloadable file, anisotropic filtering and row order. The second
 * checks the size and float texel values of an EXR file under the working directory's data folder.
 * Both tests unbind the texture at the end, so the shared context is left with no 2D texture
 * bound.
 */
using System;
using System.IO;
using System.Linq;
using Tao.OpenGl;
using Xunit;
using ZenriRel.Base;

namespace ZenriRel.Tests
{
    [Collection("GL")]
    public class ImageTests
    {
        private readonly GlFixture gl;

        public ImageTests(GlFixture gl)
        {
            this.gl = gl;
        }

        /// <summary>
        /// Writes a 2x2 24-bit BMP (rows padded to 8 bytes, stored bottom row first, BGR) and
        /// returns its path: bottom row red, green; top row blue, white.
        /// </summary>
        internal static string WriteBmp()
        {
            // A unique temp path, deleted by the caller's finally block.
            string path = Path.Combine(Path.GetTempPath(), "image" + Guid.NewGuid().ToString("N") + ".bmp");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // File header: the "BM" signature, a total size of 54 header bytes plus 16 pixel
                // bytes, a reserved 0, and pixel data starting at byte 54.
                w.Write((byte)'B'); w.Write((byte)'M'); w.Write(54 + 16); w.Write(0); w.Write(54);
                // A 40-byte info header for a 2 by 2 image with one plane and 24 bits per pixel;
                // the positive height means rows are stored bottom first.
                w.Write(40); w.Write(2); w.Write(2); w.Write((short)1); w.Write((short)24);
                w.Write(0); w.Write(16); w.Write(2835); w.Write(2835); w.Write(0); w.Write(0);
                // Each row is 2 pixels of 3 bytes, 6 bytes padded to 8, for 16 bytes in all.
                w.Write(new byte[] { 0, 0, 255, 0, 255, 0, 0, 0, 255, 0, 0, 255, 255, 255, 0, 0 });
            }
            return path;
        }

        [Fact]
        public void LoadsDevIlImageOnceIntoTextureWithAnisotropy()
        {
            string bmp = WriteBmp();
            try
            {
                gl.Run(() =>
                {
                    var images = EngineCore.Instance.imgMgrContent;
                    var image = images.getValue(bmp);
                    Assert.True(Gl.glIsTexture(image.glImageHandleContent));
                    // A second request for the same path must return the cached instance.
                    Assert.Same(image, images.getValue(bmp));
                    // a file DevIL can't load is refused, not made a texture
                    Assert.Throws<SystemException>(() => images.getValue(Path.Combine(Path.GetTempPath(), "missing.bmp")));

                    // The read-backs below query whatever is bound to GL_TEXTURE_2D, so they rely
                    // on this image's texture being bound here.
                    image.enableAnisotropicFiltering();
                    float max, set;
                    Gl.glGetFloatv(Gl.GL_MAX_TEXTURE_MAX_ANISOTROPY_EXT, out max);
                    Gl.glGetTexParameterfv(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAX_ANISOTROPY_EXT, out set);
                    Assert.Equal(max, set);
                    // DevIlImage flips the rows, so texture row 0 is the BMP's top row: blue first
                    int width, height;
                    var texel = new byte[2 * 2 * 4];
                    Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, 0, Gl.GL_TEXTURE_WIDTH, out width);
                    Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, 0, Gl.GL_TEXTURE_HEIGHT, out height);
                    Gl.glGetTexImage(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, texel);
                    Assert.Equal(new[] { 2, 2 }, new[] { width, height });
                    // Blue with alpha 255 is expected, although the 24-bit source has no alpha
                    // channel.
                    Assert.Equal(new byte[] { 0, 0, 255, 255 }, texel.Take(4));
                    // Unbinds so later tests on the shared context find no texture bound.
                    ZenriRel.FileFormats.Image.unbindImageGl();
                });
            }
            finally
            {
                File.Delete(bmp);
            }
        }

        [Fact]
        public void LoadsExrIntoFloatTextureOfItsSize()
        {
            gl.Run(() =>
            {
                // The engine's extensions are loaded in the current context before the EXR is
                // requested.
                EngineCore.Instance.loadAllExtensions();
                // the last dot picks the loader, and a missing file is refused
                var image = EngineCore.Instance.imgMgrContent.getValue("./data/small.exr");
                Assert.Throws<SystemException>(() => EngineCore.Instance.imgMgrContent.getValue("data/missing.exr"));
                int width, height;
                // 4 by 2 texels with 4 floats each.
                var texels = new float[4 * 2 * 4];
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, image.glImageHandleContent);
                Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, 0, Gl.GL_TEXTURE_WIDTH, out width);
                Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, 0, Gl.GL_TEXTURE_HEIGHT, out height);
                Gl.glGetTexImage(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, Gl.GL_FLOAT, texels);
                ZenriRel.FileFormats.Image.unbindImageGl();
                Assert.Equal(4, width);
                Assert.Equal(2, height);
                for (int i = 0; i < 8; i++)
                {
                    // Texel i, counted along each row from the first row read back, holds i + 1,
                    // half of that, twice that and 1 - i / 8; for example i = 3 gives 4, 2, 8 and
                    // 0.625.
                    Assert.Equal(new[] { i + 1f, (i + 1) / 2f, 2f * (i + 1), 1 - i / 8f },
                        new[] { texels[4 * i], texels[4 * i + 1], texels[4 * i + 2], texels[4 * i + 3] });
                }
            });
        }
    }
}
