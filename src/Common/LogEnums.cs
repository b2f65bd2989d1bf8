/*
 * Enumerations that tag each log entry with its source module, its kind and the way its payload
 * bytes are decoded.
 */
namespace DrateVan.Common
{
    /// <summary>
    /// 日志来源模块
    /// </summary>
    public enum ModuleNum
    {
        MainBoard,
        BranchModule1,
        BranchModule2,
        BranchModule3
    }

    /// <summary>
    /// 日志类型
    /// </summary>
    public enum LogType
    {
        Alarm,
        ClearAlarm,
        Setting,
        State_Feedback,
        Warning
    }

    /// <summary>
    /// 日志数据的解码方式
    /// </summary>
    public enum logValueType
    {
        isBool,
        isInt,
        isString,
        isHexArray
    }
}
