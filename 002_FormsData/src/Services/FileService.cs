/*
 * Uploads a file's bytes to the forms file endpoint as one multipart part that carries its name
 * and content type.
 */
using System.Threading.Tasks;

namespace Forms.Data.Services
{
    public class FileService
    {
        public async Task SubmitFileAsync(string fileName, byte[] data, string contentType)
        {
            await MobileHttp.PostFileAsync("api/forms/file", data, fileName, contentType);
        }
    }
}
