// Stand-in for Tao.DevIl: a thin binding, written from the project's callers, of just the
// DevIL functions and constants they use, onto the native libIL/libILU/libILUT (.so.1).
using System.Runtime.InteropServices;

namespace Tao.DevIl
{
    /// <summary>
    /// The image library (libIL).
    /// </summary>
    public static class Il
    {
        private const string DLL = "libIL.so.1";

        /// <summary>ilGetInteger mode answering the library version.</summary>
        public const int IL_VERSION_NUM = 0x0DE2;

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ilInit();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ilGetInteger(int mode);

        // ILsizei is size_t: 64 bits on the 64-bit hosts this runs on.
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ilGenImages(long num, out int images);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ilBindImage(int image);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ilLoadImage(string fileName);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ilDeleteImages(long num, ref int images);
    }

    /// <summary>
    /// The image utilities (libILU).
    /// </summary>
    public static class Ilu
    {
        private const string DLL = "libILU.so.1";

        /// <summary>iluGetInteger mode answering the library version.</summary>
        public const int ILU_VERSION_NUM = 0x0DE2;

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void iluInit();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int iluGetInteger(int mode);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool iluFlipImage();
    }

    /// <summary>
    /// The renderer utilities (libILUT), here with OpenGL.
    /// </summary>
    public static class Ilut
    {
        private const string DLL = "libILUT.so.1";

        /// <summary>ilutGetInteger mode answering the library version.</summary>
        public const int ILUT_VERSION_NUM = 0x0DE2;
        /// <summary>The OpenGL renderer for ilutRenderer.</summary>
        public const int ILUT_OPENGL = 0;

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ilutInit();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ilutRenderer(int renderer);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ilutGetInteger(int mode);

        /// <summary>Makes a GL texture with mipmaps from the bound image and returns its name.</summary>
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ilutGLBindMipmaps();
    }
}
