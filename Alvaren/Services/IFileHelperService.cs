/*
 * Contract giving a file's contents as a MemoryStream, directly or awaited.
 */
using System.IO;
using System.Threading.Tasks;

namespace Alvaren.Services
{
    public interface IFileHelperService
    {
        MemoryStream GetFileStream();

        Task<MemoryStream> GetFileStreamAsync();

    }
}
