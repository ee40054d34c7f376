/*
 * Checks the camera classes against hand-worked transforms and against the fixed-function GL
 * matrix stack. Apply multiplies a point by a matrix kept in GL's column-major layout, GlMatrix
 * reads a matrix back from the current context, and RestoreGl returns the viewport and both stacks
 * to identity. Pure matrix checks run on the test thread. Anything that touches GL goes through
 * the shared fixture's Run, and it calls RestoreGl before returning so later tests on that context
 * start from the same state.
 */
using Tao.OpenGl;
using Xunit;
using ZenriRel.Graphics;
using ZenriRel.Math;

namespace ZenriRel.Tests
{
    [Collection("GL")]
    public class CameraTests
    {
        private readonly GlFixture gl;

        public CameraTests(GlFixture gl)
        {
            this.gl = gl;
        }

        /// <summary>
        /// Column-major product with w taken as 1 and no perspective divide; entries 12 to 14 are
        /// the translation, so a matrix with m[12] = 1 maps the origin to (1, 0, 0).
        /// </summary>
        private static Vector3 Apply(float[] m, Vector3 p)
        {
            return new Vector3(m[0] * p.x + m[4] * p.y + m[8] * p.z + m[12],
                m[1] * p.x + m[5] * p.y + m[9] * p.z + m[13],
                m[2] * p.x + m[6] * p.y + m[10] * p.z + m[14]);
        }

        /// <summary>
        /// Reads from whatever context is current, so it only gives meaningful values inside
        /// gl.Run.
        /// </summary>
        private static float[] GlMatrix(int which)
        {
            var m = new float[16];
            Gl.glGetFloatv(which, m);
            return m;
        }

        /// <summary>
        /// Size is the fixture window's side, so this gives back the full-window viewport that
        /// setProjection and OpenGLCamera change.
        /// </summary>
        private static void RestoreGl()
        {
            Gl.glViewport(0, 0, GlFixture.Size, GlFixture.Size);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
        }

        [Fact]
        public void LookAtPutsTheTargetOnMinusZAndUpdateViewMatrixKeepsIt()
        {
            // The second eye is straight behind the target and rolled 45 degrees: a half turn
            // about a slanted axis.
            foreach (var c in new[] {
                new[] { new Vector3(3, 4, 5), new Vector3(1, 1, 1), new Vector3(0, 1, 0) },
                new[] { new Vector3(0, 0, -5), new Vector3(), new Vector3(1, 1, 0) } })
            {
                Vector3 eye = c[0], at = c[1];
                var camera = new Camera();
                camera.lookAt(eye, at, c[2]);
                // Copied so that the comparison after updateViewMatrix is against what lookAt
                // produced, even if that call rewrites the same array in place.
                var view = (float[])camera.mViewMatrixContent.array.Clone();
                MathTests.Near(Apply(view, eye), 0, 0, 0);
                // For the first case the eye is sqrt(4 + 9 + 16), about 5.385, from the target, so
                // the target must land at (0, 0, -5.385).
                MathTests.Near(Apply(view, at), 0, 0, -(eye - at).length);

                // Rebuilding the view from the camera's stored state must give the same 16 entries
                // to 4 decimal places.
                camera.updateViewMatrix();
                for (int i = 0; i < 16; i++)
                    Assert.Equal(view[i], camera.mViewMatrixContent[i], 4);
            }
        }

        [Fact]
        public void SetProjectionMatchesGluPerspectiveWithTheWindowsAspect()
        {
            var camera = new Camera();
            // The expected matrix comes from gluPerspective with fovy 45, aspect 200 / 100 = 2,
            // near 0.1 and far 100, loaded into GL after setProjection has changed the viewport.
            var expected = gl.Run(() =>
            {
                camera.setProjection(200, 100);
                var viewport = new int[4];
                Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);
                Assert.Equal(new[] { 0, 0, 200, 100 }, viewport);
                Gl.glMatrixMode(Gl.GL_PROJECTION);
                Gl.glLoadIdentity();
                Glu.gluPerspective(45, 2, 0.1, 100);
                var m = GlMatrix(Gl.GL_PROJECTION_MATRIX);
                // Undoes both the 200x100 viewport and the reference projection before leaving the
                // GL thread.
                RestoreGl();
                return m;
            });
            for (int i = 0; i < 16; i++)
                Assert.Equal(expected[i], camera.mProjMatrixContent[i], 4);
        }

        [Fact]
        public void OpenGLCameraLoadsThePerspectiveAndLooksFromMinusZ()
        {
            float[] proj = null, modelview = null;
            gl.Run(() =>
            {
                // The projection is read before setCamera, so constructing the camera already
                // loaded it into GL; 64 by 32 gives aspect 2.
                var camera = new OpenGLCamera(64, 32, false);
                proj = GlMatrix(Gl.GL_PROJECTION_MATRIX);
                camera.setCamera();
                modelview = GlMatrix(Gl.GL_MODELVIEW_MATRIX);
                RestoreGl();
            });
            // gluPerspective(50, 2, 0.01, 4000)
            float f = 1 / (float)System.Math.Tan(25 * System.Math.PI / 180);
            // f is cot(25 degrees), about 2.1445, and entry 0 is f divided by the aspect.
            Assert.Equal(f / 2, proj[0], 4);
            Assert.Equal(f, proj[5], 4);
            // Entry 10 is (far + near) / (near - far), and entry 14 below is 2 * far * near /
            // (near - far) = -80 / 3999.99.
            Assert.Equal(-4000.01f / 3999.99f, proj[10], 4);
            Assert.Equal(-1, proj[11], 4);
            Assert.Equal(-80f / 3999.99f, proj[14], 4);
            // The eye at (0,0,-20) looks at the origin, which lands 20 units in front of it.
            MathTests.Near(Apply(modelview, new Vector3()), 0, 0, -20);
            // Looking from -z toward +z mirrors x, so world +x ends up at view -x.
            MathTests.Near(Apply(modelview, new Vector3(1, 0, 0)), -1, 0, -20);
        }
    }
}
