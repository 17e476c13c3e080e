/*
 * Contract for types writing and reading their own binary form.
 */
using System.IO;

namespace GenericsPlus
{
	public interface IBinarizable
	{
		void binary_write(BinaryWriter bw);
		void binary_read(BinaryReader br);
	}
}
