using System;
using RPG;
namespace RGSS_XNA
{
    class Marshal
    {
        internal static Map load_data(string p)
        {
            // Strips ".rvdata2" and adds the "Map" prefix, so "001.rvdata2" loads "Map001".
            string s = p.Replace(".rvdata2", "");
            Map result = Cache.load_data<Map>("Map" + s);
            return result;
        }
        
    }
}
