/*
 * Hands back a Stream through GetFileStream.
 */
using System.IO;

namespace DataOperations.Interfaces
{
    public interface iGetContents
    {
        Stream GetFileStream();
    }
}
