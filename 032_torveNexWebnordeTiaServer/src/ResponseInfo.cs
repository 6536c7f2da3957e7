namespace torveNex.Web.nordeTiaServer
{
    /// <summary>
    /// 服务端统一返回结构
    /// </summary>
    public class ResponseInfo<T>
    {
        public int Code { get; set; }

        public bool Success { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }
    }

    public static class nordeTiaServerErrorCode
    {
        public const int Success = 0;
    }
}
