/*
 * Stores a grid of ints of up to three dimensions in one flat array, with x varying fastest. It
 * reads and writes a binary form of the three sizes followed by the data, in the same order both
 * ways.
 */
using System.IO;
using GenericsPlus;

namespace RGSS_XNA
{

	public class Table : IBinarizable {
		public int sizex, sizey, sizez; // dimensions
		public int[] data = new int[0]; // on-table values

		public Table() { }
		public Table(int size) { data = new int[size]; }
		/// <summary>
		/// sizez stays 0, so the three-index accessors and getValue treat any non-negative k as out
		/// of range. The single-size constructor leaves every size at 0, so only the flat indexer
		/// works.
		/// </summary>
		public Table(int sizex, int sizey) { data = new int[sizex * sizey]; this.sizex = sizex; this.sizey = sizey; }

        /// <summary>
        /// Flat index is i + j * sizex + k * sizex * sizey: with sizex 10 and sizey 5, (2, 3, 1)
        /// gives 2 + 30 + 50 = 82. Only upper bounds are checked; an out-of-range read returns -1
        /// and an out-of-range write is ignored.
        /// </summary>
        public int getValue(int i, int j, int k) { if (i < sizex && j < sizey && k < sizez) { return data[i + j * sizex + k * (sizey * sizex)]; } else { return -1; } }

		public int this[int i, int j, int k] {
			get { if (i < sizex && j < sizey && k < sizez) { return data[i + j * sizex + k * (sizey * sizex)]; } return -1; }
			set { if (i < sizex && j < sizey && k < sizez) { data[i + j * sizex + k * (sizey * sizex)] = value; } }
		}
		public int this[int index] {
			get { return data[index]; }
			set { data[index] = value; }
		}
		public int this[int i, int j] {
			get { if (i < sizex && j < sizey) { return data[i + j * sizex]; } return -1; }
			set { if (i < sizex && j < sizey) { data[i + j * sizex] = value; } }
		}

		public void binary_write(BinaryWriter bw) {
			bw.Write(sizex);
			bw.Write(sizey);
			bw.Write(sizez);
			bw.Write(data);
		}

		public Table(BinaryReader br) { binary_read(br); }
		public void binary_read(BinaryReader br) {
			sizex = br.ReadInt32();
			sizey = br.ReadInt32();
			sizez = br.ReadInt32();
			br.Read(ref data);
		}
	}
}
