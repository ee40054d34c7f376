using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;

namespace ZenriRel.Physics
{
    /// <summary>
    /// Bare bones simple bounding box class to support visibility queries within the engine, such as frustum culling.
    /// </summary>
    public class BoundingBox
    {
   


        private ZenriRel.Math.Vector3 mMin;
        private ZenriRel.Math.Vector3 mMax;

        /// <summary>
        /// Per axis, this holds the larger absolute value of min and max, measured from the origin,
        /// not half the size.
        /// </summary>
        private ZenriRel.Math.Vector3 mExtends;

        private List<ZenriRel.Math.Vector3> mVertices;

        /// <summary>
        /// Constructor receives an axis aligned boundingbox definition including 8 points, calculates also extends.
        /// </summary>
        /// <param name="m_Min"></param>
        /// <param name="m_Max"></param>
        public BoundingBox(ZenriRel.Math.Vector3 m_Min, ZenriRel.Math.Vector3 m_Max)
        {

            mVertices = new List<ZenriRel.Math.Vector3>();

            mMin = m_Min;
            mMax = m_Max;

            mExtends = new ZenriRel.Math.Vector3();

            // For min -2 and max 5 on one axis, the extent is 5.
            mExtends.x = System.Math.Max(System.Math.Abs(mMin.x), System.Math.Abs(mMax.x));
            mExtends.y = System.Math.Max(System.Math.Abs(mMin.y), System.Math.Abs(mMax.y));
            mExtends.z = System.Math.Max(System.Math.Abs(mMin.z), System.Math.Abs(mMax.z));

            // The eight corners are computed once here; later changes to min or max are not
            // reflected in them.
            calcVertices();
        }

        /// <summary>
        /// Returns the specified vertex coordinate.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ZenriRel.Math.Vector3 getVertex(int index)
        {
            return mVertices[index];
        }

        /// <summary>
        /// Calculates the Vertices from the specified Min and Max points.
        /// </summary>
        private void calcVertices()
        {
            // Bit j of i picks min or max on axis j, so index 0 is the max corner and index 7 is
            // the min corner.
            for (int i = 0; i < 8; i++)
            {
                float[] vert = new float[3];

                float[] min = mMin.toFloatArray();
                float[] max = mMax.toFloatArray();

                for (int j = 0; j < 3; j++)
                {
                    // A set bit selects min, so the mapping is the reverse of the usual min-first
                    // order.
                    vert[j] = (i & (1 << j)) > 0 ? min[j] : max[j];
                }
                mVertices.Add(new ZenriRel.Math.Vector3(vert[0], vert[1], vert[2]));
            }
        }

        /// <summary>
        /// Checks if the point is inside the boundingbox ( For visibility queries )
        /// </summary>
        /// <param name="m_Point"></param>
        /// <returns></returns>
        public bool isInside(ZenriRel.Math.Vector3 m_Point)
        {

            bool inside = true;
            float[] point = m_Point.toFloatArray();

            float[] min = mMin.toFloatArray();
            float[] max = mMax.toFloatArray();

            for (int j = 0; j < 3; j++)
            {
                // The bounds are inclusive, so points on a face count as inside.
                if (point[j] < min[j] || point[j] > max[j])
                {
                    inside = false;
                }
            }
            return inside;
        }

        /// <summary>
        /// P Vertex of the three to be checked in Frustum culling etc.
        /// </summary>
        /// <param name="m_Normal"></param>
        /// <returns></returns>
        public ZenriRel.Math.Vector3 VertexP(ZenriRel.Math.Vector3 m_Normal)
        {
            // Positive vertex: the corner furthest along the normal; a zero component takes min.
            float[] temp = new float[3];
            

            float[] min = mMin.toFloatArray();
            float[] max = mMax.toFloatArray();
            float[] normal = m_Normal.toFloatArray();

            for (int j = 0; j < 3; j++)
            {
                temp[j] = min[j];
                if (normal[j] > 0.0f)
                {
                    temp[j] = max[j];
                }
            }

            return new ZenriRel.Math.Vector3(temp[0], temp[1], temp[2]);
        }

        /// <summary>
        /// N Vertex of the three to be checked in Frustum culling etc.
        /// </summary>
        /// <param name="m_Normal"></param>
        /// <returns></returns>
        public ZenriRel.Math.Vector3 VertexN(ZenriRel.Math.Vector3 m_Normal)
        {
            float[] temp = new float[3];


            float[] min = mMin.toFloatArray();
            float[] max = mMax.toFloatArray();
            float[] normal = m_Normal.toFloatArray();

            for (int j = 0; j < 3; j++)
            {
                temp[j] = min[j];
                // Negative vertex: the corner furthest against the normal; the mirror of VertexP.
                if (normal[j] < 0.0f)
                {
                    temp[j] = max[j];
                }
            }

            return new ZenriRel.Math.Vector3(temp[0], temp[1], temp[2]);
        }

        /// <summary>
        /// Helper console to draw the BoundingBox coordinates with a linestrip
        /// </summary>
        public void draw()
        {
            float[] min = mMin.toFloatArray();
            float[] max = mMax.toFloatArray();


            Gl.glLineWidth(3.0f);


            // Four loops draw the front, right, back and left faces; top and bottom edges come
            // from those loops.
            Gl.glBegin(Gl.GL_LINE_LOOP);

            //Front
            Gl.glVertex3f(min[0], min[1], min[2]);
            Gl.glVertex3f(max[0], min[1], min[2]);
            Gl.glVertex3f(max[0], max[1], min[2]);
            Gl.glVertex3f(min[0], max[1], min[2]);
            Gl.glEnd();

            //Right
            Gl.glBegin(Gl.GL_LINE_LOOP);
            Gl.glVertex3f(max[0], min[1], min[2]);
            Gl.glVertex3f(max[0], max[1], min[2]);
            Gl.glVertex3f(max[0], max[1], max[2]);
            Gl.glVertex3f(max[0], min[1], max[2]);
            Gl.glEnd();

            //Back
            Gl.glBegin(Gl.GL_LINE_LOOP);
            Gl.glVertex3f(max[0], max[1], max[2]);
            Gl.glVertex3f(max[0], min[1], max[2]);
            Gl.glVertex3f(min[0], min[1], max[2]);
            Gl.glVertex3f(min[0], max[1], max[2]);
            Gl.glEnd();

            //Left
            Gl.glBegin(Gl.GL_LINE_LOOP);
            Gl.glVertex3f(min[0], min[1], min[2]);
            Gl.glVertex3f(min[0], max[1], min[2]);
            Gl.glVertex3f(min[0], max[1], max[2]);
            Gl.glVertex3f(min[0], min[1], max[2]);

            Gl.glEnd();
   
        }
        /// <summary>
        /// Combines two boundingboxes considering world space transformation!
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="p1"></param>
        /// <param name="b2"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static BoundingBox concatenateBB(BoundingBox b1, ZenriRel.Math.Vector3 p1, BoundingBox b2, ZenriRel.Math.Vector3 p2)
        {
            // Both boxes are moved into world space by their positions before they are merged.
            ZenriRel.Math.Vector3 b1min = b1.mMinContent + p1;
            ZenriRel.Math.Vector3 b1max = b1.mMaxContent + p1;

            ZenriRel.Math.Vector3 b2min = b2.mMinContent + p2;
            ZenriRel.Math.Vector3 b2max = b2.mMaxContent + p2;

            ZenriRel.Math.Vector3 tempMin = new ZenriRel.Math.Vector3(), tempMax = new ZenriRel.Math.Vector3();

            // Taking the smaller min and the larger max on each axis gives a box that encloses
            // both.
            tempMin.x = b1min.x < b2min.x ? b1min.x : b2min.x;
            tempMin.y = b1min.y < b2min.y ? b1min.y : b2min.y;
            tempMin.z = b1min.z < b2min.z ? b1min.z : b2min.z;

            tempMax.x = b1max.x > b2max.x ? b1max.x : b2max.x;
            tempMax.y = b1max.y > b2max.y ? b1max.y : b2max.y;
            tempMax.z = b1max.z > b2max.z ? b1max.z : b2max.z;

            return new BoundingBox(tempMin, tempMax);
        }

        /// <summary>
        /// Min Variable Property only allows reading access
        /// </summary>
        public ZenriRel.Math.Vector3 mMinContent
        {
            get { return mMin; }
        }

        /// <summary>
        /// Max Variable Property only allows reading acccess
        /// </summary>
        public ZenriRel.Math.Vector3 mMaxContent
        {
            get { return mMax; }
        }

        /// <summary>
        /// Extends Variable Property only allows reading access
        /// </summary>
        public ZenriRel.Math.Vector3 mExtendsContent
        {
            get { return mExtends; }
        }

        /// <summary>
        /// Overloading of the + operator to automatically combine two boundingboxes regardless of world space translation. NEVER USE FOR WORLDSPACECHECK, USE CONCATENATEBB INSTEAD!
        /// </summary>
        /// <param name="bb1"></param>
        /// <param name="bb2"></param>
        /// <returns></returns>
        public static BoundingBox operator +(BoundingBox bb1, BoundingBox bb2)
        {

            // This merges the boxes in their own local coordinates and ignores any positions.
            ZenriRel.Math.Vector3 tempMin = new ZenriRel.Math.Vector3(), tempMax = new ZenriRel.Math.Vector3();

            tempMin.x = bb1.mMinContent.x < bb2.mMinContent.x ? bb1.mMinContent.x : bb2.mMinContent.x;
            tempMin.y = bb1.mMinContent.y < bb2.mMinContent.y ? bb1.mMinContent.y : bb2.mMinContent.y;
            tempMin.z = bb1.mMinContent.z < bb2.mMinContent.z ? bb1.mMinContent.z : bb2.mMinContent.z;

            tempMax.x = bb1.mMaxContent.x > bb2.mMaxContent.x ? bb1.mMaxContent.x : bb2.mMaxContent.x;
            tempMax.y = bb1.mMaxContent.y > bb2.mMaxContent.y ? bb1.mMaxContent.y : bb2.mMaxContent.y;
            tempMax.z = bb1.mMaxContent.z > bb2.mMaxContent.z ? bb1.mMaxContent.z : bb2.mMaxContent.z;

            return new BoundingBox(tempMin, tempMax);
        }

        /// <summary>
        /// Overloading of the + operator to automatically translate a boundingbox. NEVER USE FOR WORLDSPACECHECK, USE CONCATENATEBB INSTEAD!
        /// </summary>
        /// <param name="bb1"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static BoundingBox operator +(BoundingBox bb1, ZenriRel.Math.Vector3 p1)
        {

            // Builds a new box moved by p1; the original box is left unchanged.
            return new BoundingBox(bb1.mMinContent+p1, bb1.mMaxContent+p1);
            

        }
    }
}
