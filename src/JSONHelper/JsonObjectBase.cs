/*
 * Declares an empty public base class with only a parameterless constructor.
 */
namespace JSONHelper
{
    /// <summary>
    /// 数据包对像的基类
    /// </summary>
    public class JsonObjectBase
    {
        public JsonObjectBase()
        { }
    }
}
