/*
 * Keeps an app backup as one text file in the personal folder and converts it between plain,
 * zipped and AES-encrypted forms; the shared app code reaches it through the Xamarin.Forms
 * dependency service registered below. Read and Write move text in and out of that file, Zip packs
 * it into the backup archive and UnZip restores it from the archive's first entry. Encrypt and
 * Decrypt work on strings only and derive the same key and IV from App settings on each call, so
 * one can only reverse the other while those settings stay unchanged. Every method that catches
 * wraps the failure in a new Exception carrying the original as its inner exception.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Util;
using Javax.Crypto;
using Javax.Crypto.Spec;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using Java.Security.Spec;

[assembly: Xamarin.Forms.Dependency(typeof(ZenvaNo.SaveTheDate.Droid.FileService))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class FileService : Service.IFileService
    {
        public FileService()
        {
        }

        public string GetBackupFilePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.backupFileName);
        }

        public string GetBackupZipPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.backupZipName);
        }

        public async Task<string> Read()
        {
            var content = string.Empty;

            StreamReader reader = null;

            try
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.backupFileName);

                // A missing backup file is not an error: Read then returns the empty string.
                if (File.Exists(path))
                {
                    reader = new StreamReader(path);

                    content = await reader.ReadToEndAsync();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("File reading error ocurred.", ex);
            }
            finally
            {
                // The reader stays null when the file does not exist, so the check avoids closing
                // nothing; the finally block also runs when reading throws.
                if (reader != null) reader.Close();
            }

            return content;
        }

        public async Task<bool> Write(string text)
        {
            bool isWritten = true;

            TextWriter writer = null;

            try
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.backupFileName);

                // A StreamWriter opened on a path creates the file or truncates an existing one,
                // so each Write replaces the whole backup.
                writer = new StreamWriter(path);

                await writer.WriteAsync(text);
            }
            catch (Exception ex)
            {
                throw new Exception("File reading error ocurred.", ex);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer.Close();
                }
            }

            // The result is true whenever the method returns; a failure throws instead of
            // returning false.
            return isWritten;
        }

        public async Task Zip()
        {
            try
            {
                var directory = Environment.GetFolderPath(Environment.SpecialFolder.Personal); 

                var file = Path.Combine(directory, App.backupFileName);

                // ZipFile.Create starts a new archive at the zip path, replacing any archive
                // already there.
                var zf = ZipFile.Create(Path.Combine(directory, App.backupZipName));

                zf.BeginUpdate();

                // The entry is named with the bare file name, so UnZip can write it back without
                // directory parts; changes are only staged until CommitUpdate.
                zf.Add(file, App.backupFileName);

                // Set before CommitUpdate so it applies when the entry is written; it keeps the
                // archive in the plain Zip format rather than Zip64.
                zf.UseZip64 = UseZip64.Off;

                zf.CommitUpdate();

                zf.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("File zipping error ocurred.", ex);
            }
        }

        public async Task UnZip()
        {
            var directory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            var file = Path.Combine(directory, App.backupFileName);

            var zip = Path.Combine(directory, App.backupZipName);

            ZipFile zf = null;
            try
            {
                zf = new ZipFile(zip);

                // Only the first entry is extracted, whatever its name, and it overwrites the
                // backup file; an empty archive leaves the file untouched.
                if (zf.Count > 0)
                {
                    ZipEntry ze = zf[0];

                    byte[] buffer = new byte[4096];
                    using (Stream zipStream = zf.GetInputStream(ze))
                    using (FileStream streamWriter = File.Create(file)) {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("File zipping error ocurred.", ex);
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }
        }

        /// <summary>
        /// use AES 256 so a Key size of 32 bytes
        /// </summary>
        public async Task<string> Encrypt(string content) 
        {
            string encrypted;

            try
            {
                // CBC needs a 16-byte IV, so App.aesSecureIV must be 16 ASCII characters or Init
                // throws.
                byte[] bIV = System.Text.Encoding.ASCII.GetBytes(App.aesSecureIV);

                SecretKeyFactory keyFactory = SecretKeyFactory.GetInstance("PBKDF2WithHmacSHA1");

                // PBKDF2 with 1001 iterations and a 256-bit output yields 32 key bytes, which
                // selects AES-256; Decrypt must use identical parameters.
                IKeySpec keySpec = new PBEKeySpec(App.aesSecureKey.ToCharArray(), System.Text.Encoding.UTF8.GetBytes("SALT_PLACEHOLDER"), 1001, 256);

                byte[] keyBytes = keyFactory.GenerateSecret(keySpec).GetEncoded();

                IvParameterSpec ivSpec = new IvParameterSpec(bIV);

                SecretKeySpec secretKeySpecification = new SecretKeySpec(keyBytes, "AES");

                Cipher cipher = Cipher.GetInstance("AES/CBC/PKCS5PADDING");

                cipher.Init(CipherMode.EncryptMode, secretKeySpecification, ivSpec);

                // PKCS5 padding rounds up to whole 16-byte blocks, so 5 bytes of content become 16
                // bytes of ciphertext and 24 Base64 characters; Default flags also insert line
                // breaks in long output.
                encrypted = Base64.EncodeToString(cipher.DoFinal(System.Text.Encoding.UTF8.GetBytes(content)), Base64Flags.Default);
            }
            catch (Exception ex)
            {
                throw new Exception("File encryption error ocurred.", ex);
            }

            return encrypted;
        }

        /// <summary>
        /// use AES 256 so a Key size of 32 bytes
        /// </summary>
        public async Task<string> Decrypt(string content)
        {
            string text;

            try
            {
                byte[] bIV = System.Text.Encoding.ASCII.GetBytes(App.aesSecureIV);

                SecretKeyFactory keyFactory = SecretKeyFactory.GetInstance("PBKDF2WithHmacSHA1");

                IKeySpec keySpec = new PBEKeySpec(App.aesSecureKey.ToCharArray(), System.Text.Encoding.UTF8.GetBytes("SALT_PLACEHOLDER"), 1001, 256);

                byte[] keyBytes = keyFactory.GenerateSecret(keySpec).GetEncoded();

                IvParameterSpec ivSpec = new IvParameterSpec(bIV);

                SecretKeySpec secretKeySpecification = new SecretKeySpec(keyBytes, "AES");

                Cipher cipher = Cipher.GetInstance("AES/CBC/PKCS5PADDING");

                cipher.Init(CipherMode.DecryptMode, secretKeySpecification, ivSpec);

                // A wrong key or altered input normally fails the padding check in DoFinal, and
                // that failure is rethrown below.
                var result = cipher.DoFinal(Base64.Decode(content, Base64Flags.Default));

                text = System.Text.Encoding.UTF8.GetString(result);
            }
            catch (Exception ex)
            {
                throw new Exception("File encryption error ocurred.", ex);
            }

            return text;
        }
    }
}
