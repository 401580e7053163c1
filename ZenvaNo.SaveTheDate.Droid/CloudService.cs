/*
 * Backs up and restores the app's profiles on Google Drive using the tokens of the signed-in
 * account. The constructor builds a Drive client from App.LoggedUser's properties, so a user must
 * already be logged in with access_token, expires_in, refresh_token, scopes and token_type stored.
 * Upload is the entry point: GetFolder finds or creates the app folder and caches folder_id, and
 * GetBackupFile finds the backup zip and caches file_id. If the local database has no profiles,
 * the backup is downloaded and imported; otherwise the profiles are written to an encrypted local
 * file and uploaded as a new file or as an update. The cached ids live in the account's properties
 * and are persisted through IAccountService.Update, so later runs can skip the searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Android.Content;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Drive.v2;
using Xamarin.Forms;
using Newtonsoft.Json;
using Google.Apis.Services;
using File = Google.Apis.Drive.v2.Data.File;
using System.Net.Http;
using Google.Apis.Upload;
using Android.Provider;
using Android.Content.PM;
using Android.Net;
using ZenvaNo.SaveTheDate.Service;
using Environment = System.Environment;

[assembly: Dependency(typeof(ZenvaNo.SaveTheDate.Droid.CloudService))]
namespace ZenvaNo.SaveTheDate.Droid
{ 
    public class CloudService : ICloudService
    {
        #region Service Objects
        /// <summary>
        /// Resolved through DependencyService in the constructor.
        /// </summary>
        private readonly IFileService _fileService;
        private readonly IAccountService _accountService;
        #endregion

        /// <summary>
        /// Built once in the constructor; every Drive call below goes through it.
        /// </summary>
        DriveService service { get; set; }

        public CloudService()
        {
            _fileService = DependencyService.Get<IFileService>();          
            _accountService = DependencyService.Get<IAccountService>();

            var flowInitializer = new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = new ClientSecrets
                {
                    ClientId = App.googleClientId,
                    ClientSecret = ""
                }
            };
            var googleAuthFlow = new GoogleAuthorizationCodeFlow(flowInitializer);
            // Rebuilds the token response from the values the login and refresh code stored on the
            // account.
            var tokenResponse = new TokenResponse
            {
                AccessToken = App.LoggedUser.Properties["access_token"],
                ExpiresInSeconds = Convert.ToInt64(App.LoggedUser.Properties["expires_in"]),
                RefreshToken = App.LoggedUser.Properties["refresh_token"],
                Scope = App.LoggedUser.Properties["scopes"],
                TokenType = App.LoggedUser.Properties["token_type"],
                
            };
            // Wraps the stored token so that the Drive client sends it with each request.
            var credential = new UserCredential(googleAuthFlow, "", tokenResponse); 

            service = new DriveService(new BaseClientService.Initializer() { HttpClientInitializer = credential, ApplicationName = "ZenvaNo", });

        }

        
        
        /// <summary>
        /// Syncs in one direction, chosen by whether local data exists. As an async void method it
        /// cannot be awaited, so callers see the outcome only through App.IsSyncing and the
        /// Home_ShowLoading message, which every branch sets to false.
        /// </summary>
        public async void Upload()
        {
            try
            {
                // Get root folder id
                await GetFolder();
                                
                // Check Backup file
                File driveFile = await GetBackupFile();
				
                IRepository _repository = new SQLiteDatabase();
              
                var profiles = new List<Profile>(await _repository.GetAll());
                // With no local profiles, the device is treated as new and the backup is restored
                // instead of uploaded.
                if (profiles == null || profiles.Count == 0)
                {
                    // Download backup and import.
                    if (driveFile != null)
                    {
                        // DownloadFile also awaits the import, so the loading indicator is hidden
                        // only once the data is in the database.
                        await DownloadFile(driveFile);
                        App.IsSyncing = false;
                        MessagingCenter.Send("CloudService", "Home_ShowLoading", false);
                    }
                    else
                    {
                        App.IsSyncing = false;
                        MessagingCenter.Send("CloudService", "Home_ShowLoading", false);
                    }
                }
                else
                {
                    // The indicator is hidden before the upload starts, so the upload goes on
                    // while the user continues.
                    App.IsSyncing = false;
                    MessagingCenter.Send("CloudService", "Home_ShowLoading", false);
                    // Get data for Json
                    if (await GetBackupJson())
                    {
                        // A null driveFile makes UploadFile create a new file instead of updating
                        // one.
                        await UploadFile(driveFile);
                    }
                }
            }
            catch (Exception ex)
            {
                App.IsSyncing = false;
                MessagingCenter.Send("CloudService", "Home_ShowLoading", false);
                // Errors are logged and not rethrown.
                System.Console.WriteLine("Error throwed: " + ex);
            }
        }
      

        /// <summary>
        /// Returns the backup file, trying the cached "file_id" first and otherwise searching the
        /// folder. A cached id whose file is gone or trashed is cleared and null is returned
        /// without searching, so that call yields no file; any other error is thrown.
        /// </summary>
        public async Task<File> GetBackupFile()
        {
            // A missing key gives null, which takes the search branch.
            var fileId = App.LoggedUser.Properties.ContainsKey("file_id") ? App.LoggedUser.Properties["file_id"] : null;
            if (!string.IsNullOrEmpty(fileId))
            {
                File file = null;
                try
                {
                    // Only a file the drive no longer has counts as missing.
                    file = await service.Files.Get(fileId).ExecuteAsync().ConfigureAwait(false);
                }
                catch (Google.GoogleApiException ex) when (ex.HttpStatusCode == System.Net.HttpStatusCode.NotFound)
                {

                }
              
                if (file != null)
                {
                    // A null ExplicitlyTrashed counts as not trashed.
                    var trashexplicitly = file.ExplicitlyTrashed.HasValue ? file.ExplicitlyTrashed.Value : false;
                    if (trashexplicitly == false && file.TrashedDate == null)
                        return file;
                }
                // The stale id is dropped and persisted, so the next call searches the folder
                // instead.
                App.LoggedUser.Properties.Remove("file_id");
                _accountService.Update(App.LoggedUser);
            }
            else
            {
                FilesResource.ListRequest request = service.Files.List();
                // Limits the search to the folder cached by GetFolder and to the backup's name and
                // content type.
                request.Q = "'" + App.LoggedUser.Properties["folder_id"] + "' in parents " +
                            " and title = '" + App.backupZipName + "' " +
                            " and trashed=false " +
                            " and mimeType = '" + App.backupZipContentType + "'";
                var fileResponse = await request.ExecuteAsync().ConfigureAwait(false);

                if (fileResponse != null)
                {
                    // If several files match, the first one returned is used.
                    File file = fileResponse.Items.FirstOrDefault();                    
                    if (file != null)
                    {
                        App.LoggedUser.Properties["file_id"] = file.Id;
                        _accountService.Update(App.LoggedUser);
                        return file;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Downloads the backup into memory; the import starts from the progress callback when the
        /// status reaches Completed and is awaited here, so its errors reach the caller.
        /// </summary>
        public async Task DownloadFile(File file)
        {
            FilesResource.GetRequest downloadRequest = service.Files.Get(file.Id);
            // The whole backup is held in memory until the import writes it to disk.
            MemoryStream stream = new MemoryStream();            
            // Starts as a completed task, so the final await does nothing when Completed is never
            // reported, for example after a failed download.
            Task import = Task.CompletedTask;
            downloadRequest.MediaDownloader.ProgressChanged +=
            (Google.Apis.Download.IDownloadProgress progress) =>
            {
                switch (progress.Status)
                {
                    case Google.Apis.Download.DownloadStatus.Downloading:
                        {
                            Console.WriteLine(progress.BytesDownloaded);
                            break;
                        }
                    // The import starts from inside the callback, with the filled stream.
                    case Google.Apis.Download.DownloadStatus.Completed:
                        {
                            Console.WriteLine("Download complete.");
                            import = ImportData(stream);
                            break;
                        }
                    case Google.Apis.Download.DownloadStatus.Failed:
                        {
                            Console.WriteLine("Download failed.");
                            break;
                        }
                }
            };
            
            await downloadRequest.DownloadAsync(stream);
            await import;
        }

        /// <summary>
        /// Writes the downloaded bytes to the local backup path, reads and decrypts them through
        /// the file service, then deserializes the profiles and saves each one.
        /// </summary>
        public async Task ImportData(MemoryStream stream)
        {
            using (FileStream zipStream = new FileStream(_fileService.GetBackupZipPath(), FileMode.Create, FileAccess.Write))
            {
                // WriteTo copies the whole buffer, whatever the stream's position.
                stream.WriteTo(zipStream);
            }

            var backupRead = await _fileService.Read();
            var jsonData = await _fileService.Decrypt(backupRead);
            try
            {
                // Uses the same resolver as GetBackupJson, so the fields read back match the ones
                // written.
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    ContractResolver = new IgnoreJsonAttributesResolver()
                };

                if (!string.IsNullOrEmpty(jsonData))
                {
                    var profiles = JsonConvert.DeserializeObject<IEnumerable<Profile>>(jsonData, settings);
                    // A null or empty list saves nothing.
                    if (profiles != null && profiles.Count() > 0)
                    {
                        IRepository _repository = new SQLiteDatabase();
                        foreach (var profile in profiles)
                        {
                            // The Id from the backup is set to 0 before each profile is saved.
                            profile.Id = 0;
                            await _repository.Save(profile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Searches the whole drive for a folder named App.folderName and caches the id of the
        /// first match. A folder is created only when there was no match and no id was cached
        /// before.
        /// </summary>
        public async Task GetFolder()
        {
            FilesResource.ListRequest request = service.Files.List();
            request.Q = "title = '" + App.folderName + "' " +
                        " and trashed=false" +
                        " and mimeType='application/vnd.google-apps.folder'";
            var fileResponse = await request.ExecuteAsync().ConfigureAwait(false);

            if(fileResponse != null)
            {
                File file = fileResponse.Items.FirstOrDefault();
                if(file != null)
                {               
                    // Overwrites any cached id with the one found, so the search result wins.
                    App.LoggedUser.Properties["folder_id"] = file.Id;
                    _accountService.Update(App.LoggedUser);                    
                }                
            }

            // If the search found nothing but an id was already cached, that id is kept and no
            // folder is created.
            if(App.LoggedUser.Properties.ContainsKey("folder_id") == false || string.IsNullOrEmpty(App.LoggedUser.Properties["folder_id"]))
            {
                var folder = new File();
                folder.Title = App.folderName;
                folder.MimeType = "application/vnd.google-apps.folder";

                var request_folder = service.Files.Insert(folder);
                // Asks only for the id, the one field that is used.
                request_folder.Fields = "id";
                var folder_response = await request_folder.ExecuteAsync();

                App.LoggedUser.Properties["folder_id"] = folder_response.Id;
                _accountService.Update(App.LoggedUser);                
            }
        }

        /// <summary>
        /// Sends the local backup file to the app folder. It replaces the content of the existing
        /// Drive file when one is given, and otherwise inserts a new file and caches its id.
        /// </summary>
        public async Task UploadFile(File file)
        {
            var body = new File
            {
                Title = App.backupZipName,
                Parents = new List<Google.Apis.Drive.v2.Data.ParentReference>()
                {
                    new Google.Apis.Drive.v2.Data.ParentReference { Id = App.LoggedUser.Properties["folder_id"] }
                }
            };

            
            // Reads the file that GetBackupJson has just written.
            using (FileStream fileStream = new FileStream(_fileService.GetBackupZipPath(), FileMode.Open))
            {
                if (file != null)
                {
                    // Updating in place keeps the file's id, so the cached file_id stays valid.
                    await service.Files.Update(body, file.Id, fileStream, App.backupZipContentType).UploadAsync();
                }
                else
                {
                    FilesResource.InsertMediaUpload request = service.Files.Insert(body, fileStream, App.backupZipContentType);
                    request.Fields = "id";
                    await request.UploadAsync();
                    // Cached so that the next GetBackupFile fetches the file by id and skips the
                    // search.
                    App.LoggedUser.Properties["file_id"] = request.ResponseBody.Id;
                    _accountService.Update(App.LoggedUser);
                }
            }
            
        }

        /// <summary>
        /// Serializes every local profile, encrypts the JSON and writes it through the file
        /// service. It returns false on any exception instead of throwing.
        /// </summary>
        public async Task<bool> GetBackupJson()
        {
            try
            {
                IRepository _repository = new SQLiteDatabase();
                var profiles = new List<Profile>(await _repository.GetAll());
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    ContractResolver = new IgnoreJsonAttributesResolver()
                };
                var profileJson = JsonConvert.SerializeObject(profiles, settings);
                var encryptedJson = await _fileService.Encrypt(profileJson);                
                await _fileService.Write(encryptedJson);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes every untrashed JSON file named App.backupFileName in Drive's appDataFolder.
        /// That is a different place and format from the zip backup handled above.
        /// </summary>
        public async void DeleteBackups()
        {
            FilesResource.ListRequest request = service.Files.List();
            request.Q = "'appDataFolder' in parents " +
                            " and title = '" + App.backupFileName + "' " +
                            " and trashed=false " +
                            " and mimeType = 'application/json'";
            var fileResponse = await request.ExecuteAsync().ConfigureAwait(false);

            if(fileResponse != null)
            {
                foreach(var file in fileResponse.Items)
                {
                    await service.Files.Delete(file.Id).ExecuteAsync();
                }
            }
        }
    }
}
