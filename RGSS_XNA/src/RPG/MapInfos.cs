using System.IO;
using GenericsPlus;

namespace RPG
{
    /// <summary>
    /// Nothing reads a map info's fields, so it carries none and its record is empty.
    /// </summary>
    public class MapInfos : IBinarizable
    {
        public void binary_read(BinaryReader br) { }
        public void binary_write(BinaryWriter bw) { }
    }
}
