namespace ZenriRel.Math
{
    /// <summary>
    /// 2x2 matrix stored column by column in a flat array: index 0 and 1 hold column 0, index 2 and
    /// 3 hold column 1.
    /// </summary>
    public class Matrix2x2
    {
        /// <summary>
        /// Beinhaltet die Zahleneinträge der 2x2 Matrix. Gespeichert in
        /// einem 1x4 Array
        /// 
        /// Row Major:
        ///  0 2    column 0
        ///  1 3    column 1
        /// </summary>
        private float[] elements;

        /// <summary>
        /// Erzeugt eine neue Einheitsmatrix.
        /// </summary>
        public Matrix2x2()
        {
            elements = new float[4];
            loadIdentity();
        }

        /// <summary>
        /// Erzeugt eine neue Matrix.
        /// </summary>
        /// <param name="m11">Eintrag in Zeile 1 und Spalte 1</param>
        /// <param name="m12">Eintrag in Zeile 1 und Spalte 2</param>
        /// <param name="m21">Eintrag in Zeile 2 und Spalte 1</param>
        /// <param name="m22">Eintrag in Zeile 2 und Spalte 2</param>
        public Matrix2x2(float m11, float m12, float m21, float m22)
        {
            // The four arguments are stored in the order given into indices 0..3, so m12 lands in
            // index 1, which is row 2 of column 1 under the layout above.
            elements = new[] {m11, m12, m21, m22};
        }

        /// <summary>
        /// Erzeugt eine neue Matrix.
        /// </summary>
        /// <param name="newelements">
        /// 2 Arrays der Größe 2 aus denen die Matrix bestehen soll.
        /// Row Major:
        ///  0 2    column 0
        ///  1 3    column 1
        /// </param>
        public Matrix2x2(float[] newelements)
        {
            // Any array that is not exactly 4 long yields the identity matrix instead of an
            // exception. A 4-element array is kept by reference, so later writes to it change this
            // matrix.
            if (newelements.Length != 4)
            {
                elements = new float[4];
                loadIdentity();
            }
            else
            {
                elements = newelements;
            }
        }

        /// <summary>
        /// c1 becomes column 0 and c2 becomes column 1.
        /// </summary>
        public Matrix2x2(Vector2 c1, Vector2 c2)
        {
            elements = new float[4];
            loadFromVector2(c1, c2);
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
            elements[0] = 1;
            elements[1] = 0;
            elements[2] = 0;
            elements[3] = 1;
        }

        /// <summary>
        /// Die Einträge der Matrix werden aus den zwei Vektoren gefüllt.
        /// </summary>
        /// <param name="c1">Vektor 1 der Matrix</param>
        /// <param name="c2">Vektor 2 der Matrix</param>
        public void loadFromVector2(Vector2 c1, Vector2 c2)
        {
            elements[0] = c1.x;
            elements[1] = c1.y;
            elements[2] = c2.x;
            elements[3] = c2.y;
        }

        /// <summary>
        /// Berechnet die Multiplikation zwischen zwei gegebenen Matrizen.
        /// </summary>
        public static Matrix2x2 operator*(Matrix2x2 m1, Matrix2x2 m2)
        {
            // Each result entry is a row of m1 times a column of m2, read with the column-major
            // indices.
            float m11 = (m1[0]*m2[0] + m1[2]*m2[1]);
            float m12 = (m1[0]*m2[2] + m1[2]*m2[3]);
            float m21 = (m1[1]*m2[0] + m1[3]*m2[1]);
            float m22 = (m1[1]*m2[2] + m1[3]*m2[3]);
            // Passed as (m11, m21, m12, m22) so that, stored in order, index 1 holds row 2 of
            // column 1 and index 2 holds row 1 of column 2.
            return new Matrix2x2(m11, m21, m12, m22);
        }

        /// <summary>
        /// Berechnet die Multiplikation zwischen einer gegebenen Matrix und Vektor.
        /// </summary>
        public static Vector2 operator*(Matrix2x2 m, Vector2 v)
        {
            // Column-major product: x = m[0]*v.x + m[2]*v.y. For the identity, v comes back
            // unchanged.
            float x = (m[0]*v.x + m[2]*v.y);
            float y = (m[1]*v.x + m[3]*v.y);
            return new Vector2(x, y);
        }

        /// <summary>
        /// Die String/Bildschirm Darstellung einer Matrix.
        /// </summary>
        public override string ToString()
        {
            return ("column1: " + elements[0] + "," + elements[1]) + "column2: " + elements[2] + "," + elements[3];
        }
    }
}
