/*
 * Fetches the navigation configuration with an authorized GET and deserializes the JSON reply.
 */
using System.Threading.Tasks;
using Forms.Common.Navigation;

namespace Forms.Data.Services
{
    public class ConfigurationService
    {
        public async Task<ConfigurationModel> Get()
        {
            return await MobileHttp.GetWithTokenAsync<ConfigurationModel>("api/navigation");
        }
    }
}
