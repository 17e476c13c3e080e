/*
 * Holds a reflected member together with an array of parameter objects.
 */
using System.Reflection;

namespace MathParserNet
{
    internal class ScriptCallInfo
    {
        public MemberInfo info;
        public object[] parameters;

        public ScriptCallInfo() { }
    }
}
