using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Threading.Tasks;

namespace torveNex.Web.nordeTiaServer
{
    public interface IiGameServerClient
    {
        Task<RESTfulResult<ComputerDto>> Insert(ComputerDto computerDto);

        Task<RESTfulResult<string>> InsertDaily(string computerId);

        Task<RESTfulResult<string>> RASPublicKey();
    }
}
