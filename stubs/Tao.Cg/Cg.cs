// Stand-in for Tao.Cg (the binding of NVIDIA's Cg runtime), written from the project's callers:
// it keeps each program's text, answers parameters only for names that text declares, keeps the
// values and textures set on parameters and reports the ARB profiles as supported. It compiles
// and draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Tao.Cg
{
    /// <summary>
    /// The core runtime: contexts, programs, parameters and errors. Handles are small integer IDs.
    /// </summary>
    public static class Cg
    {
        public const int CG_NO_ERROR = 0;
        public const int CG_FILE_READ_ERROR = 1;
        public const int CG_INVALID_PARAM_HANDLE_ERROR = 2;

        public const int CG_SOURCE = 4112;

        public const int CG_PROFILE_ARBVP1 = 1;
        public const int CG_PROFILE_ARBFP1 = 2;
        public const int CG_PROFILE_VP30 = 3;
        public const int CG_PROFILE_FP30 = 4;
        public const int CG_PROFILE_VP40 = 5;
        public const int CG_PROFILE_FP40 = 6;

        /// <summary>
        /// A program: the identifiers its text holds and its parameters by name.
        /// </summary>
        internal class Program
        {
            public HashSet<string> mWords = new HashSet<string>();
            public Dictionary<string, IntPtr> mParameters = new Dictionary<string, IntPtr>();
        }

        /// <summary>
        /// A parameter (or struct member or array element) and what was set on it.
        /// </summary>
        internal class Parameter
        {
            public Program mProgram;
            public float[] mValues;
            public int mTexture;
            public int mArraySize;
            public Dictionary<string, IntPtr> mMembers = new Dictionary<string, IntPtr>();
            public Dictionary<int, IntPtr> mElements = new Dictionary<int, IntPtr>();
        }

        private static int mLastHandle = 0;
        private static int mError = CG_NO_ERROR;
        private static Dictionary<IntPtr, Program> mPrograms = new Dictionary<IntPtr, Program>();
        private static Dictionary<IntPtr, Parameter> mParams = new Dictionary<IntPtr, Parameter>();

        private static IntPtr newHandle()
        {
            return new IntPtr(++mLastHandle);
        }

        /// <summary>
        /// A new parameter of the program, or IntPtr.Zero when its text does not hold the name.
        /// </summary>
        private static IntPtr newParameter(Program program, string name, Dictionary<string, IntPtr> known)
        {
            IntPtr handle;
            if (known.TryGetValue(name, out handle))
            {
                return handle;
            }
            if (!program.mWords.Contains(name))
            {
                return IntPtr.Zero;
            }
            handle = newHandle();
            mParams[handle] = new Parameter { mProgram = program };
            known[name] = handle;
            return handle;
        }

        /// <summary>
        /// The parameter behind a handle; an unknown handle records CG_INVALID_PARAM_HANDLE_ERROR.
        /// </summary>
        internal static Parameter parameter(IntPtr param)
        {
            Parameter p;
            if (!mParams.TryGetValue(param, out p))
            {
                mError = CG_INVALID_PARAM_HANDLE_ERROR;
            }
            return p;
        }

        internal static void setValues(IntPtr param, params float[] values)
        {
            Parameter p = parameter(param);
            if (p != null)
            {
                p.mValues = (float[])values.Clone();
            }
        }

        public static IntPtr cgCreateContext()
        {
            return newHandle();
        }

        /// <summary>
        /// Answers the last error and clears it.
        /// </summary>
        public static int cgGetError()
        {
            int error = mError;
            mError = CG_NO_ERROR;
            return error;
        }

        public static string cgGetErrorString(int error)
        {
            switch (error)
            {
                case CG_NO_ERROR: return "CG_NO_ERROR";
                case CG_FILE_READ_ERROR: return "CG_FILE_READ_ERROR: the file could not be read";
                case CG_INVALID_PARAM_HANDLE_ERROR: return "CG_INVALID_PARAM_HANDLE_ERROR: invalid parameter handle";
                default: return "unknown error " + error;
            }
        }

        /// <summary>
        /// Reads the program's text; a file that cannot be read gives CG_FILE_READ_ERROR and IntPtr.Zero.
        /// </summary>
        public static IntPtr cgCreateProgramFromFile(IntPtr context, int programType, string programFile, int profile, string entry, string[] args)
        {
            string text;
            try
            {
                text = File.ReadAllText(programFile);
            }
            catch (Exception)
            {
                mError = CG_FILE_READ_ERROR;
                return IntPtr.Zero;
            }
            Program program = new Program();
            foreach (Match word in Regex.Matches(text, @"[A-Za-z_]\w*"))
            {
                program.mWords.Add(word.Value);
            }
            IntPtr handle = newHandle();
            mPrograms[handle] = program;
            return handle;
        }

        public static bool cgIsProgramCompiled(IntPtr program)
        {
            return mPrograms.ContainsKey(program);
        }

        public static void cgCompileProgram(IntPtr program)
        {
        }

        /// <summary>
        /// A parameter handle for a name the program's text holds, else IntPtr.Zero.
        /// </summary>
        public static IntPtr cgGetNamedParameter(IntPtr program, string name)
        {
            Program p;
            if (!mPrograms.TryGetValue(program, out p))
            {
                return IntPtr.Zero;
            }
            return newParameter(p, name, p.mParameters);
        }

        /// <summary>
        /// A member handle for a name the program's text holds, else IntPtr.Zero.
        /// </summary>
        public static IntPtr cgGetNamedStructParameter(IntPtr param, string name)
        {
            Parameter p = parameter(param);
            return p == null ? IntPtr.Zero : newParameter(p.mProgram, name, p.mMembers);
        }

        public static bool cgIsParameter(IntPtr param)
        {
            return mParams.ContainsKey(param);
        }

        public static void cgSetArraySize(IntPtr param, int size)
        {
            Parameter p = parameter(param);
            if (p != null)
            {
                p.mArraySize = size;
            }
        }

        /// <summary>
        /// The element handle for an index below the array size, else IntPtr.Zero.
        /// </summary>
        public static IntPtr cgGetArrayParameter(IntPtr param, int index)
        {
            Parameter p = parameter(param);
            if (p == null || index < 0 || index >= p.mArraySize)
            {
                return IntPtr.Zero;
            }
            IntPtr handle;
            if (!p.mElements.TryGetValue(index, out handle))
            {
                handle = newHandle();
                mParams[handle] = new Parameter { mProgram = p.mProgram };
                p.mElements[index] = handle;
            }
            return handle;
        }

        public static void cgSetParameter1f(IntPtr param, float x)
        {
            setValues(param, x);
        }

        public static void cgSetParameter3f(IntPtr param, float x, float y, float z)
        {
            setValues(param, x, y, z);
        }

        public static void cgSetParameter1i(IntPtr param, int x)
        {
            setValues(param, x);
        }

        /// <summary>
        /// Stand-in read-back: the values last set on the parameter (integers as floats), or null.
        /// </summary>
        public static float[] cgGetParameterValues(IntPtr param)
        {
            Parameter p;
            return mParams.TryGetValue(param, out p) ? p.mValues : null;
        }
    }

    /// <summary>
    /// The OpenGL side of the runtime: profiles, program binding and GL-typed parameter setters.
    /// </summary>
    public static class CgGl
    {
        /// <summary>
        /// Only the ARB profiles are supported.
        /// </summary>
        public static bool cgGLIsProfileSupported(int profile)
        {
            return profile == Cg.CG_PROFILE_ARBVP1 || profile == Cg.CG_PROFILE_ARBFP1;
        }

        public static void cgGLSetManageTextureParameters(IntPtr context, bool flag)
        {
        }

        public static void cgGLSetOptimalOptions(int profile)
        {
        }

        public static void cgGLEnableProfile(int profile)
        {
        }

        public static void cgGLDisableProfile(int profile)
        {
        }

        public static void cgGLLoadProgram(IntPtr program)
        {
        }

        public static void cgGLBindProgram(IntPtr program)
        {
        }

        public static void cgGLSetParameter1f(IntPtr param, float x)
        {
            Cg.setValues(param, x);
        }

        public static void cgGLSetParameter3fv(IntPtr param, float[] v)
        {
            Cg.setValues(param, v[0], v[1], v[2]);
        }

        /// <summary>
        /// Keeps the matrix as given (column-major).
        /// </summary>
        public static void cgGLSetMatrixParameterfc(IntPtr param, float[] matrix)
        {
            Cg.setValues(param, matrix);
        }

        public static void cgGLSetTextureParameter(IntPtr param, int texobj)
        {
            Cg.Parameter p = Cg.parameter(param);
            if (p != null)
            {
                p.mTexture = texobj;
            }
        }

        public static int cgGLGetTextureParameter(IntPtr param)
        {
            Cg.Parameter p = Cg.parameter(param);
            return p == null ? 0 : p.mTexture;
        }

        public static void cgGLEnableTextureParameter(IntPtr param)
        {
        }

        public static void cgGLDisableTextureParameter(IntPtr param)
        {
        }
    }
}
