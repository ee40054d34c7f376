/*
 * Layout of a .model file, in the order SUXModelFormat reads it. Numbers are little-endian; an
 * int is 4 bytes, a float 4 bytes (IEEE single); characters are ASCII, one byte each.
 * A string is an int count followed by that many characters (no terminator).
 *
 * header:    8 characters "SUX____1", string model name, int material count
 * material:  (material count times) string material name, string material file name (unused),
 *            int script line count, then that many strings:
 *              line 0  effect "shader/name";     second word = effect, i.e. shader/name_vp.cg and
 *                                                shader/name_fp.cg
 *              line 1  colorpass;  or  shadowvolume;
 *              line 2+ (colorpass only) texture 0 "colormap" "file.png";   third word is the map
 *                      (colormap, normalmap or surfacemap), fourth the image file (.exr or any
 *                      DevIL format). Map n goes to slot n, so give a line for every slot up to
 *                      the highest one used.
 * lods:      int lod count, then per lod:
 *              float min x, y, z, float max x, y, z      bounding box
 *              float                                     bounding sphere radius
 *              int group count, then per group (the triangles of one material):
 *                int material index (into the materials above), int vertex count n,
 *                n * 3 floats positions, n * 3 floats normals, n * 2 floats texture coordinates,
 *                int index count (3 per triangle), that many ints (vertex numbers 0..n-1).
 */
using System.IO;
using Tao.OpenGl;
using ZenriRel.Base;
using ZenriRel.Graphics;
using ZenriRel.Math;
using ZenriRel.Physics;

namespace ZenriRel.FileFormats
{
    /// <summary>
    /// One level of detail of a SUX model: its bounds and its triangles, grouped by material.
    /// </summary>
    public class SUXLod
    {
        /// <summary>
        /// The triangles of one material. Positions and normals hold x, y, z per vertex, texture
        /// coordinates s, t per vertex.
        /// </summary>
        public class SUXTriangleGroup
        {
            public int materialIndex;
            public float[] positions;
            public float[] normals;
            public float[] texcoords;
            public int[] indices;
        }

        private BoundingBox mBoundingBox;
        private float boundsphereradius;
        private SUXTriangleGroup[] groups;

        public SUXLod(BoundingBox m_boundingBox, float m_boundsphereradius, SUXTriangleGroup[] m_groups, Logger m_log)
        {
            m_log.printLine("processing lod");
            mBoundingBox = m_boundingBox;
            boundsphereradius = m_boundsphereradius;
            groups = m_groups;
        }

        public BoundingBox mBoundingBoxContent
        {
            get { return mBoundingBox; }
        }

        public float boundsphereradiusContent
        {
            get { return boundsphereradius; }
        }

        /// <summary>
        /// Draws each group with its material's effect and the material's images as samplers.
        /// </summary>
        public void draw(Material[] m_materials)
        {
            foreach (SUXTriangleGroup group in groups)
            {
                draw(group, m_materials[group.materialIndex].mEffectContent, m_materials[group.materialIndex]);
            }
        }

        /// <summary>
        /// Draws each group with the given effect in place of the material's, still sampling the
        /// material's images.
        /// </summary>
        public void draw(Material[] m_materials, Effect m_effect)
        {
            foreach (SUXTriangleGroup group in groups)
            {
                draw(group, m_effect, m_materials[group.materialIndex]);
            }
        }

        /// <summary>
        /// Draws the triangles with whatever GL state is current.
        /// </summary>
        public void drawGeometryOnly()
        {
            foreach (SUXTriangleGroup group in groups)
            {
                drawTriangles(group);
            }
        }

        private static void draw(SUXTriangleGroup m_group, Effect m_effect, Material m_material)
        {
            m_effect.enableVertexProgram();
            m_effect.enableFragmentProgram(m_material.glImagesHandlesContent);
            drawTriangles(m_group);
            m_effect.disableFragmentProgram();
            m_effect.disableVertexProgram();
        }

        private static void drawTriangles(SUXTriangleGroup m_group)
        {
            Gl.glBegin(Gl.GL_TRIANGLES);
            foreach (int i in m_group.indices)
            {
                Gl.glNormal3f(m_group.normals[3 * i], m_group.normals[3 * i + 1], m_group.normals[3 * i + 2]);
                Gl.glTexCoord2f(m_group.texcoords[2 * i], m_group.texcoords[2 * i + 1]);
                Gl.glVertex3f(m_group.positions[3 * i], m_group.positions[3 * i + 1], m_group.positions[3 * i + 2]);
            }
            Gl.glEnd();
        }

        /// <summary>
        /// Reads one lod as laid out at the top of this file.
        /// </summary>
        public static SUXLod lodFromBinaryReader(BinaryReader m_br, Logger m_log)
        {
            m_log.printLine("------------------------------------------");
            m_log.printLine("loading lod");
            Vector3 min = new Vector3(m_br.ReadSingle(), m_br.ReadSingle(), m_br.ReadSingle());
            Vector3 max = new Vector3(m_br.ReadSingle(), m_br.ReadSingle(), m_br.ReadSingle());
            float boundsphereradius = m_br.ReadSingle();

            int groupcount = m_br.ReadInt32();
            m_log.printLine("loading " + groupcount + " triangle groups");
            SUXTriangleGroup[] groups = new SUXTriangleGroup[groupcount];
            for (int i = 0; i < groupcount; i++)
            {
                SUXTriangleGroup group = new SUXTriangleGroup();
                group.materialIndex = m_br.ReadInt32();
                int vertexcount = m_br.ReadInt32();
                group.positions = readFloats(m_br, 3 * vertexcount);
                group.normals = readFloats(m_br, 3 * vertexcount);
                group.texcoords = readFloats(m_br, 2 * vertexcount);
                int indexcount = m_br.ReadInt32();
                group.indices = new int[indexcount];
                for (int j = 0; j < indexcount; j++)
                {
                    group.indices[j] = m_br.ReadInt32();
                }
                m_log.printLine("material " + group.materialIndex + ": " + vertexcount + " vertices, " + indexcount / 3 + " triangles");
                groups[i] = group;
            }
            return new SUXLod(new BoundingBox(min, max), boundsphereradius, groups, m_log);
        }

        private static float[] readFloats(BinaryReader m_br, int m_count)
        {
            float[] values = new float[m_count];
            for (int i = 0; i < m_count; i++)
            {
                values[i] = m_br.ReadSingle();
            }
            return values;
        }
    }
}
