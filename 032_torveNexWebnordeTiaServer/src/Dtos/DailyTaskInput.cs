/*
 * Request body that carries only the user whose daily tasks are wanted.
 */
namespace torveNex.Web.nordeTiaServer.Dtos
{
    public class DailyTaskInput
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }



    }
}
