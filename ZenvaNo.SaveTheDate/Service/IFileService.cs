using PCLStorage;
using System.Threading.Tasks;

namespace ZenvaNo.SaveTheDate.Service
{
    /// <summary>
    /// Encrypt and Decrypt take and return text, so storing the result takes a separate Write call.
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// Path of the plain backup file that Read and Write use, that Zip packs and that UnZip
        /// restores.
        /// </summary>
        string GetBackupFilePath();

        /// <summary>
        /// Path of the archive that Zip produces and UnZip reads.
        /// </summary>
        string GetBackupZipPath();

        /// <summary>
        /// Reads the backup file asynchronously.
        /// </summary>
        Task<string> Read();

        /// <summary>
        /// Writes the contents of specified text to a file asynchronously.
        /// </summary>
        /// <param name="text">The content to write.</param>
        Task<bool> Write(string text);

        /// <summary>
        /// Zips the backup file into the backup archive.
        /// </summary>
        Task Zip();


        /// <summary>
        /// Unzips the backup archive to the backup file.
        /// </summary>
        Task UnZip();

        /// <summary>
        /// Encrypts the provided text content
        /// </summary>
        /// <param name="content">The content of the file to encrypt</param>
        Task<string> Encrypt(string content);

        /// <summary>
        /// Decrypts the specified text content
        /// </summary>
        /// <param name="content">The content to decrypt.</param>
        Task<string> Decrypt(string content);
    }
}
