/*
 * Loads binary .model files through the engine's model manager and checks the bounds, the drawing
 * and the materials they set up. WriteModel builds each file byte by byte in the temp folder, and
 * ColorPass gives a material script that binds the shared BMP as the colour map. Each test loads
 * inside gl.Run, so the managers and GL state are shared with the other tests of the GL
 * collection. The draw test puts the texture state back when it is done.
 */
using System;
using System.IO;
using System.Text;
using Tao.OpenGl;
using Xunit;
using ZenriRel.Base;
using ZenriRel.FileFormats;
using ZenriRel.Graphics;

namespace ZenriRel.Tests
{
    [Collection("GL")]
    public class ModelTests
    {
        private readonly GlFixture gl;

        public ModelTests(GlFixture gl)
        {
            this.gl = gl;
        }

        /// <summary>
        /// Writes a .model file (layout at the top of SUXLod.cs) into the temp folder: materials
        /// named name0, name1, ... with the given scripts, and one lod holding a cube from -0.5 to
        /// 0.5 drawn with material 0, every normal (0, 0, 1) and every texture coordinate
        /// (0.25, 0.75).
        /// </summary>
        internal static string WriteModel(string name, string version, params string[][] scripts)
        {
            string file = Path.Combine(Path.GetTempPath(), name + ".model");
            // ASCII encoding makes each written char a single byte.
            using (var w = new BinaryWriter(File.Create(file), Encoding.ASCII))
            {
                // Strings go out as an int count followed by raw chars, not with BinaryWriter's
                // own variable-length prefix.
                Action<string> str = s => { w.Write(s.Length); w.Write(s.ToCharArray()); };
                w.Write(version.ToCharArray());
                str(name);
                w.Write(scripts.Length);
                for (int i = 0; i < scripts.Length; i++)
                {
                    // Materials are named name plus their index, so zr_mats yields zr_mats0,
                    // zr_mats1 and zr_mats2.
                    str(name + i);
                    str("");
                    w.Write(scripts[i].Length);
                    foreach (string line in scripts[i])
                        str(line);
                }
                w.Write(1);
                // Box minimum, box maximum, then the sphere radius that getBoundingSphereRadius
                // returns.
                foreach (float f in new[] { -0.5f, -0.5f, -0.5f, 0.5f, 0.5f, 0.5f, 0.87f })
                    w.Write(f);
                w.Write(1);
                w.Write(0);
                w.Write(8);
                for (int v = 0; v < 8; v++)
                {
                    // Bits 0, 1 and 2 of v pick x, y and z as -0.5 or 0.5; v = 5 (binary 101)
                    // gives (0.5, -0.5, 0.5).
                    w.Write((v & 1) - 0.5f);
                    w.Write((v >> 1 & 1) - 0.5f);
                    w.Write((v >> 2 & 1) - 0.5f);
                }
                // Forty floats follow. The first 24 are eight normals in which only every third
                // value is 1, giving (0, 0, 1). The last 16 alternate 0.25 and 0.75, giving eight
                // (0.25, 0.75) pairs.
                for (int v = 0; v < 8 * 5; v++)
                    w.Write(v < 8 * 3 ? (v % 3 == 2 ? 1f : 0f) : (v % 2 == 0 ? 0.25f : 0.75f));
                // Twelve triangles, two per cube face, index the eight corners written above.
                int[] cube = { 0, 1, 3, 0, 3, 2, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4,
                               2, 3, 7, 2, 7, 6, 0, 2, 6, 0, 6, 4, 1, 3, 7, 1, 7, 5 };
                w.Write(cube.Length);
                foreach (int i in cube)
                    w.Write(i);
            }
            return file;
        }

        /// <summary>
        /// Written once, when the class is first used, and shared by every test here.
        /// </summary>
        private static readonly string Bmp = ImageTests.WriteBmp();

        private static string[] ColorPass(string effect)
        {
            return new[] { "effect \"" + effect + "\";", "colorpass;", "texture 0 \"colormap\" \"" + Bmp + "\";" };
        }

        [Fact]
        public void ModelLoadsWithBoundsAndDraws()
        {
            gl.Run(() =>
            {
                // a dot in the name: the last one picks the loader
                Model model = EngineCore.Instance.modMgrContent.getValue(WriteModel("zr.box", "SUX____1", ColorPass("zr_none")));
                Assert.Equal(new[] { -0.5f, -0.5f, -0.5f }, model.getBoundingBox(0).mMinContent.toFloatArray());
                Assert.Equal(new[] { 0.5f, 0.5f, 0.5f }, model.getBoundingBox(0).mMaxContent.toFloatArray());
                // The radius is the stored 0.87, not the corner distance sqrt(0.75) of about
                // 0.866, so the loader keeps the file's value.
                Assert.Equal(0.87f, model.getBoundingSphereRadius(0));

                // Identity projection and modelview put the cube's -0.5 to 0.5 square across the
                // middle half of the viewport.
                Gl.glViewport(0, 0, GlFixture.Size, GlFixture.Size);
                Gl.glMatrixMode(Gl.GL_PROJECTION);
                Gl.glLoadIdentity();
                Gl.glMatrixMode(Gl.GL_MODELVIEW);
                Gl.glLoadIdentity();
                // With lighting, depth, culling and blending off and a white colour, each pixel
                // takes the texel colour alone.
                foreach (int cap in new[] { Gl.GL_LIGHTING, Gl.GL_TEXTURE_2D, Gl.GL_DEPTH_TEST, Gl.GL_CULL_FACE, Gl.GL_BLEND })
                    Gl.glDisable(cap);
                Gl.glColor3f(1, 1, 1);
                Gl.glClearColor(0, 0, 0, 0);
                // (0.25, 0.75) is the middle of texel (0, 1): the BMP's bottom left, red, as the
                // loader flips the rows; the anisotropy the material sets would blur it on llvmpipe
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, EngineCore.Instance.imgMgrContent.getValue(Bmp).glImageHandleContent);
                Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAX_ANISOTROPY_EXT, 1);
                Gl.glEnable(Gl.GL_TEXTURE_2D);
                Effect effect = EngineCore.Instance.effMgrContent.getValue("zr_none");
                foreach (Action draw in new Action[] { () => model.draw(0), () => model.draw(0, effect), () => model.drawGeometryOnly(0) })
                {
                    Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
                    draw();
                    Assert.Equal(new byte[] { 255, 0, 0, 255 }, GlFixture.ReadPixel(32, 32));
                    // (4, 4) lies outside the cube and keeps the cleared black.
                    Assert.Equal(0, GlFixture.ReadPixel(4, 4)[0]);
                }
                // Leaves texturing off and no image bound for the later tests of the collection.
                Gl.glDisable(Gl.GL_TEXTURE_2D);
                Image.unbindImageGl();
            });
        }

        [Fact]
        public void WrongVersionAndLodPastLastAreRefused()
        {
            gl.Run(() =>
            {
                // A file whose version differs from the accepted one throws while it is loading.
                Assert.Throws<SystemException>(() => EngineCore.Instance.modMgrContent.getValue(WriteModel("zr_badversion", "SUX____2")));
                Assert.Throws<SystemException>(() => EngineCore.Instance.modMgrContent.getValue("zr_box.obj"));

                Model model = EngineCore.Instance.modMgrContent.getValue(WriteModel("zr_box", "SUX____1", ColorPass("zr_none")));
                // Only lod 0 exists, so asking for the bounds of lod 1 throws.
                Assert.Throws<SystemException>(() => model.getBoundingBox(1));
                Assert.Throws<SystemException>(() => model.getBoundingSphereRadius(1));
                Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
                // Drawing that lod does not throw, but it leaves the cleared pixel black.
                model.draw(1);
                Assert.Equal(0, GlFixture.ReadPixel(32, 32)[0]);
            });
        }

        [Fact]
        public void MaterialsKeepEffectAndColorpassTextures()
        {
            gl.Run(() =>
            {
                // Three materials are loaded: a colour pass with the colormap, a shadow volume
                // pass with zr_shadow, and a colour pass with the normalmap.
                EngineCore.Instance.modMgrContent.getValue(WriteModel("zr_mats", "SUX____1",
                    ColorPass("zr_none"), new[] { "effect \"zr_shadow\";", "shadowvolume;" },
                    new[] { "effect \"zr_none\";", "colorpass;", "texture 0 \"normalmap\" \"" + Bmp + "\";" }));
                int bound;
                Gl.glGetIntegerv(Gl.GL_TEXTURE_BINDING_2D, out bound);
                Assert.Equal(0, bound);

                Material shadow = EngineCore.Instance.matMgrContent.getValue("zr_mats1");
                // The material holds the same effect instance that the effect manager hands out
                // for that name.
                Assert.Same(EngineCore.Instance.effMgrContent.getValue("zr_shadow"), shadow.mEffectContent);
                // A shadow volume material gets no image arrays at all, null rather than empty.
                Assert.Null(shadow.mImagesContent);
                Assert.Null(shadow.glImagesHandlesContent);

                Material color = EngineCore.Instance.matMgrContent.getValue("zr_mats0");
                int texture = EngineCore.Instance.imgMgrContent.getValue(Bmp).glImageHandleContent;
                // slots: colormap, normalmap, surfacemap; a map with no line gets no texture
                Assert.Equal(new[] { texture, 0, 0 }, color.glImagesHandlesContent);
                // The normalmap line fills slot 1 and leaves the colormap slot at 0.
                Assert.Equal(new[] { 0, texture, 0 }, EngineCore.Instance.matMgrContent.getValue("zr_mats2").glImagesHandlesContent);
                int width;
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, texture);
                Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, 0, Gl.GL_TEXTURE_WIDTH, out width);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
                // Level 0 of the uploaded texture is two texels wide.
                Assert.Equal(2, width);
            });
        }
    }
}
