using System;
using System.Collections.Concurrent;
using System.Threading;
using Tao.FreeGlut;
using Tao.OpenGl;
using Xunit;

namespace ZenriRel.Tests
{
    /// <summary>
    /// The host program's part: one freeglut window whose GL context stays current on a thread
    /// of its own; every test that draws runs its GL work there through <see cref="Run"/>.
    /// </summary>
    public class GlFixture : IDisposable
    {
        public const int Size = 64;
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly Thread thread;

        public GlFixture()
        {
            var ready = new ManualResetEventSlim();
            Exception failure = null;
            thread = new Thread(() =>
            {
                try
                {
                    Glut.glutInit();
                    Glut.glutInitDisplayMode(Glut.GLUT_RGBA | Glut.GLUT_DEPTH | Glut.GLUT_DOUBLE);
                    Glut.glutInitWindowSize(Size, Size);
                    Glut.glutCreateWindow("tests");
                }
                catch (Exception e) { failure = e; }
                ready.Set();
                foreach (var action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
            if (failure != null)
                throw failure;
        }

        /// <summary>Runs the action on the GL thread and rethrows what it throws.</summary>
        public void Run(Action action)
        {
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { failure = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (failure != null)
                throw new Exception("GL work failed", failure);
        }

        public T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>Reads the RGBA bytes of the back buffer's pixel (x, y).</summary>
        public static byte[] ReadPixel(int x, int y)
        {
            var pixel = new byte[4];
            Gl.glReadBuffer(Gl.GL_BACK);
            Gl.glReadPixels(x, y, 1, 1, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, pixel);
            return pixel;
        }

        public void Dispose()
        {
            work.CompleteAdding();
        }
    }

    [CollectionDefinition("GL")]
    public class GlCollection : ICollectionFixture<GlFixture> { }
}
