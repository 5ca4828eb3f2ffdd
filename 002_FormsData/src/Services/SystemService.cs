/*
 * Wraps two MobileHttp calls: one asks the server whether an update exists for the given version
 * number, and the other downloads the update as bytes along with its file name.
 */
using System.Threading.Tasks;

namespace Forms.Data.Services
{
    public class SystemService
    {
        public async Task<bool> UpdateAvailableAsync(int version)
        {
            return await MobileHttp.GetWithTokenAsync<bool>($"api/system/updateavaiable?version={version}");
        }

        public async Task<(byte[] data, string fileName)> DownloadUpdateAsync()
        {
            return await MobileHttp.DownloadFile("api/system/downloadupdate");
        }
    }
}
