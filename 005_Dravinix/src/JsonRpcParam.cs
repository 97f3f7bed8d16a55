/*
 * A method name plus positional argument values; the params constructor lets callers list the
 * arguments inline.
 */
namespace Dravinix
{
    public class JsonRPCParam
    {
        public string Method;
        public object[] Values;

        public JsonRPCParam()
        {
        }

        public JsonRPCParam(string method, params object[] values)
        {
            Method = method;
            Values = values;
        }
    }
}
