namespace ZenriRel.Graphics
{
	
	/// <summary> creates a VBO manager */
	/// 
	/// </summary>
	public class VboObject
	{
		public int[] indexContent
		{
			get
			{
				return this.index;
			}
			
			set
			{
				this.index = value;
			}
		}
		/// <summary> float array that contains vertex attributes (i.e. position(3), color(3)) per vertex </summary>
		public float[] dataContent
		{
			get
			{
				return this.data;
			}
			
			set
			{
				this.data = value;
			}
		}
		/// <summary> true if data is indexed (defined by an index array) </summary>
		public bool indexedContent
		{
			get
			{
				return this.indexed;
			}
			
			set
			{
				this.indexed = value;
			}
		}
		/// <summary> index array, if 'indexed' is set to true </summary>
		public int[] indicesContent
		{
			get
			{
				return this.indices;
			}
			
			set
			{
				this.indices = value;
			}
		}
		private int[] index;
		private float[] data;
		private bool indexed;
		private int[] indices;
		public VboObject(int[] m_index, float[] m_data, bool m_indexed, int[] m_indices)
		{
			//ctor
			index = m_index;
			data = m_data;
			indexed = m_indexed;
			indices = m_indices;
		}
		/// <summary>
		/// Concatenates two buffers into a new one. v2's index arrays are shifted in the result
		/// only; both operands stay as they were.
		/// </summary>
		public static VboObject operator +(VboObject v1, VboObject v2)
		{
			int[] index1 = v1.indexContent;
			int[] index2 = v2.indexContent;
			float[] data1 = v1.dataContent;
			float[] data2 = v2.dataContent;
			
			int len1 = index1.Length;
			int len2 = index2.Length;
			int len = len1 + len2;
			
			int lend1 = data1.Length;
			int lend2 = data2.Length;
			int lend = lend1 + lend2;
			
			int[] index = new int[len];
			float[] data = new float[lend];
			
			int i, j;
			for (i = 0; i < len1; i++)
			{
				index[i] = index1[i];
			}
			for (j = 0; j < len2; j++)
			{
				// Each index from v2 is offset by the last and the second entry of v1's index
				// array, so v1 needs at least two indices.
				index[len1 + j] = index2[j] + index1[len1 - 1] + index1[1];
			}
			
			for (i = 0; i < lend1; i++)
			{
				data[i] = data1[i];
			}
			for (j = 0; j < lend2; j++)
			{
				data[lend1 + j] = data2[j];
			}
			
			// The result takes only v1's indexed flag; v2's flag is ignored.
			bool indexed = v1.indexedContent;
			int[] indices1 = v1.indicesContent;
			int[] indices2 = v2.indicesContent;
			
			int leni1 = indices1.Length;
			int leni2 = indices2.Length;
			int leni = leni1 + leni2;
			
			int[] indices = new int[leni];
			
			for (i = 0; i < leni1; i++)
			{
				indices[i] = indices1[i];
			}
			for (j = 0; j < leni2; j++)
			{
				// Indices from v2 are shifted by the length of v1's index array. For example, 6
				// indices in v1 turn v2's index 2 into 8.
				indices[j + leni1] = indices2[j] + len1;
			}
			
			return new VboObject(index, data, indexed, indices);
		}
	}
}
