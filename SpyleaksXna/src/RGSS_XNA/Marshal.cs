/*
 * Loads a map by dropping ".rvdata2" from the file name and asking the cache for "Map" plus the
 * rest, so "Map007" is loaded for "007.rvdata2".
 */
using System;
using RPG;
namespace RGSS_XNA
{
    class Marshal
    {
        internal static Map load_data(string file_name)
        {
            string map_number = file_name.Replace(".rvdata2", "");
            return Cache.load_data<Map>("Map" + map_number);
        }
        
    }
}
