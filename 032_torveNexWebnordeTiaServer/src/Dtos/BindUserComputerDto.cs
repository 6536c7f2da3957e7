/*
 * Pairs a user id with a computer's MAC address for binding.
 */
namespace torveNex.Web.nordeTiaServer.Dtos
{
    public class BindUserComputerDto
    {
        public string userId { get; set; }

        public string macAddress { get; set; }

    }
}
