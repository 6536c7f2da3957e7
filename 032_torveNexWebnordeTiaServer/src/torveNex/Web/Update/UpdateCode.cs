using System;

namespace torveNex.Web.Update
{
    /// <summary>
    /// 更新状态码
    /// </summary>
    public enum UpdateCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        OK = 0,

        /// <summary>
        /// 失败
        /// </summary>
        Failed = 1,

        /// <summary>
        /// 一般性未知错误
        /// </summary>
        UnhandledException = 1000,

        /// <summary>
        /// 数据库访问异常
        /// </summary>
        DateBaseException = 1001,

        /// <summary>
        /// 参数异常
        /// </summary>
        ArgumentException = 1002,
    }
}
