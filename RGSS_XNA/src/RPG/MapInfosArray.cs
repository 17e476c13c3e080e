/*
 * Wraps one public MapInfos array field in a struct.
 */
using GenericsPlus;

namespace RPG
{
	public struct MapInfosArray
	{
		/// <summary>
		/// Null in a default-constructed struct until assigned.
		/// </summary>
		public MapInfos[] MapInfoArray;
	}
}
