/*
 * Holds a 3x3 float matrix as nine values in column order: indices 0–2 are the first column, 3–5
 * the second and 6–8 the third, as loadFromVector3 and the vector product show. Constructors build
 * an identity, columns from vectors, a copy, the upper-left part of a 4x4 array or a rotation from
 * a quaternion. The indexer and array expose the storage directly, so callers can change a matrix
 * in place, while both products return new objects.
 */
using System;

namespace ZenriRel.Math
{
    public class Matrix3x3
    {
        /// <summary>
        /// Beinhaltet die Zahleneinträge der 3x3 Matrix. Gespeichert in
        /// einem 1x9 Array
        /// 
        /// Row Major:
        ///  0 3 6    column 0
        ///  1 4 7    column 1
        ///  2 5 8    column 2
        /// </summary>
        private float[] elements;

        /// <summary>
        /// Erzeugt eine neue Einheitsmatrix.
        /// </summary>
        public Matrix3x3()
        {
            elements = new float[9];
            loadIdentity();
        }

        public Matrix3x3(Vector3 c1, Vector3 c2, Vector3 c3)
        {
            elements = new float[9];
            loadFromVector3(c1, c2, c3);
        }

        public Matrix3x3(Matrix3x3 m)
        {
            // Copies the values, so the new matrix shares no storage with m.
            elements = new float[9];
            loadFromMatrix3(m);
        }

        public Matrix3x3(Matrix4x4 m)
        {
            elements = new float[9];
            // Copies 4x4 indices 0–2, 4–6 and 8–10 into 0–2, 3–5 and 6–8, dropping every fourth
            // value and the last group of four.
            Array.Copy(m.array, 0, elements, 0, 3);
            Array.Copy(m.array, 4, elements, 3, 3);
            Array.Copy(m.array, 8, elements, 6, 3);
        }

        public Matrix3x3(Quaternion q)
        {
            elements = new float[9];
            loadFromQuaternion(q);
        }

        /// <summary>
        /// Erzeugt eine neue Matrix.
        /// </summary>
        /// <param name="newelements">
        /// 3 Vektoren der Größe 3 aus denen die Matrix bestehen soll.
        /// Row Major:
        ///  0 3 6    column 0
        ///  1 4 7    column 1
        ///  2 5 8    column 2
        /// </param>
        public Matrix3x3(float[] newelements)
        {
            // Any length other than nine yields an identity instead of an error; a nine-element
            // array is kept by reference, so later writes to it change this matrix.
            if (newelements.Length != 9)
            {
                elements = new float[9];
                loadIdentity();
            }
            else
            {
                elements = newelements;
            }
        }

        public float this[int index]
        {
            get { return elements[index]; }
            set { elements[index] = value; }
        }

        public float[] array
        {
            get { return elements; }
        }

        public Matrix3x3 transpose
        {
            get
            {
                // Returns a new matrix and leaves this one unchanged; pass i fills a[3i..3i+2]
                // from elements i, i+3 and i+6, so for example a[1] comes from elements[3].
                var a = new float[9];
                Array.Copy(elements, a, 9);
                for (int i = 0; i < 3; i++)
                {
                    a[3*i] = elements[i];
                    a[3*i + 1] = elements[i + 3];
                    a[3*i + 2] = elements[i + 6];
                }
                return new Matrix3x3(a);
            }
        }

        public void loadIdentity()
        {
            // In this layout the diagonal sits at indices 0, 4 and 8.
            elements[0] = elements[4] = elements[8] = 1.0f;
            elements[1] = elements[2] = elements[3] = elements[5] = elements[6] = elements[7] = 0.0f;
        }

        /// <summary>
        /// Die Einträge der Matrix werden aus den drei Vektoren gefüllt.
        /// </summary>
        /// <param name="c1">Vektor 1 der Matrix</param>
        /// <param name="c2">Vektor 2 der Matrix</param>
        /// <param name="c3">Vektor 3 der Matrix</param>
        public void loadFromVector3(Vector3 c1, Vector3 c2, Vector3 c3)
        {
            elements[0] = c1.x;
            elements[1] = c1.y;
            elements[2] = c1.z;
            elements[3] = c2.x;
            elements[4] = c2.y;
            elements[5] = c2.z;
            elements[6] = c3.x;
            elements[7] = c3.y;
            elements[8] = c3.z;
        }

        public void loadFromMatrix3(Matrix3x3 m)
        {
            // Copies into the existing array, so anyone holding array sees the new values.
            Array.Copy(m.array, elements, 9);
        }

        public void loadFromQuaternion(Quaternion q)
        {
            // Rotation matrix for a quaternion with vector part v and scalar s, written column by
            // column; it is a pure rotation only when q has length one. The identity quaternion
            // (v=0, s=1) gives the identity matrix.
            elements[0] = 1 - 2*(q.v.y*q.v.y + q.v.z*q.v.z);
            elements[1] = 2*(q.v.x*q.v.y + q.v.z*q.s);
            elements[2] = 2*(q.v.x*q.v.z - q.v.y*q.s);
            elements[3] = 2*(q.v.x*q.v.y - q.v.z*q.s);
            elements[4] = 1 - 2*(q.v.x*q.v.x + q.v.z*q.v.z);
            elements[5] = 2*(q.v.z*q.v.y + q.v.x*q.s);
            elements[6] = 2*(q.v.x*q.v.z + q.v.y*q.s);
            elements[7] = 2*(q.v.y*q.v.z - q.v.x*q.s);
            elements[8] = 1 - 2*(q.v.x*q.v.x + q.v.y*q.v.y);
        }

        /// <summary>
        /// Berechnet die Multiplikation zwischen zwei gegebenen Matrizen
        /// </summary>
        public static Matrix3x3 operator*(Matrix3x3 m1, Matrix3x3 m2)
        {
            // r[3c+row] is row `row` of m1 dotted with column c of m2; for example r[1] pairs
            // m1[1], m1[4], m1[7] with m2[0], m2[1], m2[2], so (m1*m2)*v equals m1*(m2*v).
            var r = new float[9];
            r[0] = m1[0]*m2[0] + m1[3]*m2[1] + m1[6]*m2[2];
            r[1] = m1[1]*m2[0] + m1[4]*m2[1] + m1[7]*m2[2];
            r[2] = m1[2]*m2[0] + m1[5]*m2[1] + m1[8]*m2[2];
            r[3] = m1[0]*m2[3] + m1[3]*m2[4] + m1[6]*m2[5];
            r[4] = m1[1]*m2[3] + m1[4]*m2[4] + m1[7]*m2[5];
            r[5] = m1[2]*m2[3] + m1[5]*m2[4] + m1[8]*m2[5];
            r[6] = m1[0]*m2[6] + m1[3]*m2[7] + m1[6]*m2[8];
            r[7] = m1[1]*m2[6] + m1[4]*m2[7] + m1[7]*m2[8];
            r[8] = m1[2]*m2[6] + m1[5]*m2[7] + m1[8]*m2[8];
            return new Matrix3x3(r);
        }

        /// <summary>
        /// Berechnet die Multiplikation zwischen einer gegebenen Matrix und Vektor.
        /// </summary>
        public static Vector3 operator*(Matrix3x3 m, Vector3 v)
        {
            // Each component is a row of m (indices i, i+3, i+6) dotted with v; the identity
            // returns v unchanged.
            float x = (m[0]*v.x + m[3]*v.y + m[6]*v.z);
            float y = (m[1]*v.x + m[4]*v.y + m[7]*v.z);
            float z = (m[2]*v.x + m[5]*v.y + m[8]*v.z);
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Die String/Bildschirm Darstellung einer Matrix.
        /// </summary>
        public override string ToString()
        {
            return ("column1: " + elements[0] + "," + elements[1] + "," + elements[2]) + "column2: " +
                   elements[3] + "," + elements[4] + "," + elements[5] + "column3: " + elements[6] + "," +
                   elements[7] + "," + elements[8];
        }
    }
}
