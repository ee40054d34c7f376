using System;

namespace ZenriRel.Math
{
    /// <summary>
    /// 4x4 matrix stored column by column, as OpenGL and Cg's "fc" setters read it: index =
    /// column * 4 + row, so 12, 13 and 14 hold the translation.
    /// </summary>
    public class Matrix4x4
    {
        /// <summary>
        /// Beinhaltet die Zahleneinträge der 4x4 Matrix. Gespeichert in
        /// einem 1x16 Array
        /// 
        ///  0 4  8 12
        ///  1 5  9 13
        ///  2 6 10 14
        ///  3 7 11 15
        /// </summary>
        private float[] elements;

        /// <summary>
        /// Erzeugt eine neue Einheitsmatrix.
        /// </summary>
        public Matrix4x4()
        {
            elements = new float[16];
            loadIdentity();
        }

        public float this[int index]
        {
            get { return elements[index]; }
            set { elements[index] = value; }
        }

        /// <summary>
        /// Returns the live backing array, not a copy.
        /// </summary>
        public float[] array
        {
            get { return elements; }
        }

        public void loadIdentity()
        {
            Array.Clear(elements, 0, 16);
            elements[0] = elements[5] = elements[10] = elements[15] = 1.0f;
        }

        public void loadFromMatrix4(Matrix4x4 m)
        {
            // Copies values, so later changes to m do not affect this matrix.
            Array.Copy(m.array, elements, 16);
        }

        /// <summary>
        /// Loads a rotation whose rows are the three given axes (a view rotation: it maps xaxis
        /// onto (1,0,0), yaxis onto (0,1,0) and zaxis onto (0,0,1) when they are orthonormal), with
        /// no translation.
        /// </summary>
        public void loadFromVector3(Vector3 xaxis, Vector3 yaxis, Vector3 zaxis)
        {
            loadIdentity();
            elements[0] = xaxis.x;
            elements[4] = xaxis.y;
            elements[8] = xaxis.z;
            elements[1] = yaxis.x;
            elements[5] = yaxis.y;
            elements[9] = yaxis.z;
            elements[2] = zaxis.x;
            elements[6] = zaxis.y;
            elements[10] = zaxis.z;
        }

        /// <summary>
        /// Loads the inverse of the rotation q stands for, that is the transpose of
        /// q.createMatrix4(), with no translation. Camera.updateViewMatrix passes the conjugate of
        /// the orientation that lookAt took from its view matrix, and so gets that view back.
        /// </summary>
        public void loadFromQuaternion(Quaternion q)
        {
            loadIdentity();
            elements[0] = 1 - 2*(q.v.y*q.v.y + q.v.z*q.v.z);
            elements[1] = 2*(q.v.x*q.v.y - q.v.z*q.s);
            elements[2] = 2*(q.v.x*q.v.z + q.v.y*q.s);
            elements[4] = 2*(q.v.x*q.v.y + q.v.z*q.s);
            elements[5] = 1 - 2*(q.v.x*q.v.x + q.v.z*q.v.z);
            elements[6] = 2*(q.v.y*q.v.z - q.v.x*q.s);
            elements[8] = 2*(q.v.x*q.v.z - q.v.y*q.s);
            elements[9] = 2*(q.v.y*q.v.z + q.v.x*q.s);
            elements[10] = 1 - 2*(q.v.x*q.v.x + q.v.y*q.v.y);
        }

        /// <summary>
        /// Multiplies a translation by v on the right (this = this * T(v)): v is moved first, then
        /// transformed by the matrix as it was. On the identity this gives a plain translation.
        /// </summary>
        public void applyTranslation(Vector3 v)
        {
            for (int row = 0; row < 4; row++)
            {
                elements[12 + row] += elements[row]*v.x + elements[4 + row]*v.y + elements[8 + row]*v.z;
            }
        }
    }
}
