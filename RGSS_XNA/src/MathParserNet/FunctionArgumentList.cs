/*
 * Gives a distinct named type to a plain list of strings, adding no members.
 */
using System.Collections.Generic;

namespace MathParserNet
{
    public class FunctionArgumentList : List<string>
    {
        
    }
}
