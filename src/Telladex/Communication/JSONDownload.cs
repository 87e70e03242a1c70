/*
 * Keeps a local JSON library in step with a remote server: a root index with timestamps, one file
 * per language, an images index and the image files it lists. IsUpdateAvailable downloads the
 * remote root and compares its timestamps with the local root. DoUpdate may first seed the local
 * folder from Android assets, then ExecDownload stages every download in a temp folder and commits
 * it into the live folder, with the root last. Every fetch goes through DownloadJSONFile or
 * DownloadImage. These share one retry counter, one cancellation source and the connection-lost
 * flag with AbortDownload, and they report progress and file names through the events.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Telladex.Core;
using Telladex.Models.JSON;
using Telladex.DataAccess;


namespace Telladex.Communication
{
	public class JSONDownload
	{
        #region EVENT
        public delegate void DownloadDone(object sender);
		/// <summary>
		/// Raised only when DoUpdate finishes without an exception; a failed or aborted update ends
		/// with the exception instead.
		/// </summary>
		public event DownloadDone DownloadDoneEvent;

		public delegate void DownloadProgressUpdate(object sender, int percentage);
		/// <summary>
		/// Raised with a whole percentage on every assignment to _progress, so the same value can
		/// be reported several times in a row, for instance once per image.
		/// </summary>
		public event DownloadProgressUpdate DownloadProgressEvent;

        public delegate void DownloadProgressFileUpdate(object sender, string file);
        /// <summary>
        /// Carries the remote URL of each file about to be fetched, and is raised again on every
        /// retry of the same file.
        /// </summary>
        public event DownloadProgressFileUpdate DownloadProgressFileEvent;
        #endregion
        
        /// <summary>
        /// Seconds, applied as the HttpClient timeout; a request that hangs ends after 10 seconds
        /// and counts as a failed attempt.
        /// </summary>
        private static readonly int DOWNLOAD_TIMEOUT = 10;
		private static readonly int MAX_RETRIES = 5;
        /// <summary>
        /// Shared by every download in a run, not kept per file, so five failures anywhere use it
        /// up. It is reset at the start of IsUpdateAvailable and DoUpdate and after each
        /// DownloadImages pass, never after a single success.
        /// </summary>
        private int _retries = 0;
				
		private string _localPath;
		/// <summary>
		/// Staging folder: every download lands here, and only CommitFile, DirectoryMove and the
		/// final root move put content into _localPath.
		/// </summary>
		private string _localPathTemp;
        private string _localPathInitial;
		private string _rootFile;
        private string _remotePathChildren;
		private string _localPathImages;
		private string _remoteBaseURL;

		private int _progressValue;
		/// <summary>
		/// Each value set is reported through DownloadProgressEvent.
		/// </summary>
		private int _progress { get { return _progressValue; } set { _progressValue = value; if (DownloadProgressEvent != null) DownloadProgressEvent(this, value); } }
		private int _progressMaxFilesToDownload;
		/// <summary>
		/// Fraction from 0 to 1, built by adding _progressIncrement per stage; _progress is its
		/// truncated percentage, so 3 steps of 1/8 give 0.375 and report 37.
		/// </summary>
		private float _progressPrecise;
		private float _progressIncrement;
		
		private CancellationTokenSource _cancelTokenSource;
		private HttpClient _httpClient;

		private JSONLoader _loader;
		/// <summary>
		/// Set by AbortDownload and reset when a run starts; together with the cancellation source
		/// it is checked before each request and after each failed one.
		/// </summary>
		private bool _connectionLost;

        #region CONSTRUCT/ DESTRUCT
        public JSONDownload(string localPath, string localPathTemp, string localPathInitial, string urlBase, string rootFile, string remotePathChildren)
		{
			// Each argument must be non-empty, because its last character is read with Substring.
			_localPath = AddTrailingDirectorySeparator(localPath);
			_localPathTemp = AddTrailingDirectorySeparator(localPathTemp);
            _localPathInitial = AddTrailingDirectorySeparator(localPathInitial);
            _remoteBaseURL = urlBase;
			if (_remoteBaseURL.Substring(_remoteBaseURL.Length - 1, 1) != "/")
				_remoteBaseURL += "/"; 
			_rootFile = rootFile;
            _remotePathChildren = remotePathChildren;
			// Example: "/data" first gains the trailing slash, giving "/data/", then loses the
			// leading one, giving "data/", so it can be appended directly to the base URL.
			if (_remotePathChildren.Substring(_remotePathChildren.Length - 1, 1) != "/")
				_remotePathChildren += "/";
			if (_remotePathChildren.Substring(0, 1) == "/")
				_remotePathChildren = _remotePathChildren.Substring(1, _remotePathChildren.Length - 1);
            
            _localPathImages = AddTrailingDirectorySeparator(CommonConsts.JSON.LOCAL_IMAGES_SUBPATH);

            _loader = new JSONLoader(_localPath, _localPathInitial);

			_cancelTokenSource = new CancellationTokenSource();
			_httpClient = new HttpClient();
			_httpClient.Timeout = new TimeSpan (0, 0, DOWNLOAD_TIMEOUT);
		}
        #endregion

        #region ABORT ACTIONS
        /// <summary>
        /// Cancellation is only seen between requests, because the token is never passed to
        /// GetAsync: a request in flight runs until it ends or times out, and the next check throws
        /// ABORT_REQUESTED in both cases. A call before IsUpdateAvailable or DoUpdate has no
        /// effect, since both replace the token source.
        /// </summary>
        public void AbortDownload (bool connectionLost = false)
		{
			_connectionLost = connectionLost;
			if (_cancelTokenSource != null)
				_cancelTokenSource.Cancel();
		}
		#endregion

		#region EXCEPTION
		/// <summary>
		/// ExType tells callers which failure happened; when an inner exception is given it is the
		/// cause, and the message is then the type name.
		/// </summary>
		public class JSONDownloadException : ApplicationException 
		{
			public JSONDownloadException(JSONDownloadExceptionType type)
			{
				this.ExType = type;
			}
			public JSONDownloadException(JSONDownloadExceptionType type, Exception inner) : base(type.ToString(), inner)
			{
				this.ExType = type;
			}
			public JSONDownloadExceptionType ExType { get; set; }
		}
		public enum JSONDownloadExceptionType
		{
			ERROR_UNKNOWN,
			ERROR_FILE_IO,
			ERROR_DESERIALIZE,
			ERROR_LANGUAGE_NA,
			ERROR_FILE_NOT_FOUND,
			ERROR_MAX_RETRIES_REACHED,
			ABORT_REQUESTED,
			ABORT_CONNECTION_LOST
		}
		#endregion

		/// <summary>
		/// Returns true as soon as one check finds newer content: no readable local root, a newer
		/// images timestamp, a newer timestamp for the requested language, or a remote language
		/// missing locally. The remote root is left in the temp folder, and a language missing on
		/// either side throws ERROR_LANGUAGE_NA.
		/// </summary>
		public async Task<bool> IsUpdateAvailable(string langcode, string basePath, TimeSpan offset)
		{
			this._connectionLost = false;
			this._retries = 0;
			this._cancelTokenSource = new CancellationTokenSource();

			// Get the remote root JSON object
			JSONRoot remoteRoot = null;
			remoteRoot = await DownloadJSONFile<JSONRoot>(_remoteBaseURL + _rootFile, _rootFile);

			// Get the local root JSON object
			JSONRoot localRoot = null;
			try {
				localRoot = _loader.LoadRoot(basePath);
			} catch (JSONLoader.JSONLoaderException) {
				return true;
			}

			// Check if images timestamp is newer
			if ((remoteRoot.Image_Objects - offset) > localRoot.Image_Objects) 
			{
				// The offset acts as a grace period: with a one hour offset, a remote images
				// timestamp of 12:00 counts as newer only against a local one before 11:00.
				return true;
			}

			// Find current localized JSON content
			LanguageEntry langLocal = localRoot.Langentries.Find(x => x.Langcode.Equals(langcode));
            LanguageEntry langRemote = remoteRoot.Langentries.Find(x => x.Langcode.Equals(langcode));
            if (langLocal == null || langRemote == null)
				throw new JSONDownloadException(JSONDownloadExceptionType.ERROR_LANGUAGE_NA);

			// Check if the timestamps are newer
			if (langRemote.Timestamp > langLocal.Timestamp && (DateTime.Now - offset > langRemote.Timestamp))
			{
				// Needs both a newer remote timestamp and one older than the offset: with a one
				// hour offset, a remote 10:30 against a local 09:00 is reported only from 11:30
				// on.
				return true;
			}

			// Check if in any of the localized JSON content - default languages the 
			// timestamps are newer
			if (remoteRoot.Langentries.Count != localRoot.Langentries.Count)
			{					
				// Only languages missing locally and published longer than offset ago count here;
				// the loop below reports every missing language, whatever its timestamp.
				foreach (LanguageEntry item in remoteRoot.Langentries)
				{
					LanguageEntry localItem = localRoot.Langentries.Find(x => x.Langcode.Equals(item.Langcode));
					if (localItem == null)
					{
						// New language added
						if (DateTime.Now - offset > item.Timestamp)
						{
							return true;
						}
					}
				}
			}

			// Check if a language was added
			foreach (LanguageEntry item in remoteRoot.Langentries)
			{
				LanguageEntry localItem = localRoot.Langentries.Find(x => x.Langcode.Equals(item.Langcode));
				if (localItem == null)
				{
					// New language added
					return true;
				}
			}

			// A language present only locally is not treated as an update.
			return false;
		}

		public enum DownloadMethod
		{
			COMPLETE,
			DIFF_TIMESTAMP
		}

		/// <summary>
		/// IOExceptions become ERROR_FILE_IO, while any other exception, including
		/// JSONDownloadExceptions from the downloads, passes through unchanged and skips
		/// DownloadDoneEvent.
		/// </summary>
		public async Task DoUpdate(DownloadMethod method, string basePath)
		{
			try
			{
				this._progress = 0;
				this._progressMaxFilesToDownload = 0;
				this._progressIncrement = 0f;
				this._progressPrecise = 0f;
				this._retries = 0;
				this._connectionLost = false;
				this._cancelTokenSource = new CancellationTokenSource();

				DownloadMethod downloadMethod = method;
				// Without a local root, seed from the initial library (the app's assets) when it
				// exists; otherwise only a complete download can work.
				if (!File.Exists(_localPath + _rootFile))
				{
	                if (!SolbeNor.Utils.DuroLibImageAvailable(_localPathInitial + _rootFile))
	                    downloadMethod = DownloadMethod.COMPLETE;
	                else
	                {
	                    // Copy initial JSON
	                    if (!Directory.Exists(_localPath))
	                        Directory.CreateDirectory(_localPath);
	                    AssetCopy(_localPathInitial, _localPath);
	                }
	            }

	            await ExecDownload(downloadMethod, basePath);

				// The staging folder is removed only after a successful ExecDownload; after a
				// failure it stays until the next run clears it.
				if (Directory.Exists(_localPathTemp)) {
					try {
						Directory.Delete(_localPathTemp, true);
					} catch (IOException ex) {
						throw new JSONDownloadException(JSONDownloadExceptionType.ERROR_FILE_IO, ex);
					}
				}
			}
			catch (IOException ex)
			{
				throw new JSONDownloadException(JSONDownloadExceptionType.ERROR_FILE_IO, ex);
			}

			if (DownloadDoneEvent != null)
				DownloadDoneEvent(this);
		}

		/// <summary>
		/// A file the staging folder lacks is left as it is at the destination, which is how a
		/// timestamp diff keeps unchanged language files. Both paths are checked with
		/// EnsureInsideFolder before anything moves.
		/// </summary>
		private void CommitFile(string destination, string source, string filename)
		{
			EnsureInsideFolder(source, filename);
			EnsureInsideFolder(destination, filename);
			try {
				if (File.Exists(source + filename))
				{
					if (File.Exists(destination + filename))
					{
						File.Delete(destination + filename);
					}
					else if (!Directory.Exists(destination))
					{
						Directory.CreateDirectory(destination);
					}
					File.Move(source + filename, destination + filename);
				}
			} catch (IOException ex) {
				throw new JSONDownloadException(JSONDownloadExceptionType.ERROR_FILE_IO, ex);
			}
		}		

		/// <summary>
		/// Order: root, language files, images index, image files, then the commits with the root
		/// last. Until the commits start, all downloads sit in the staging folder and the live
		/// folder is unchanged.
		/// </summary>
		private async Task ExecDownload(DownloadMethod downloadMethod, String basePath)
		{
			// Download and parse root
			JSONRoot remoteRoot;  
            remoteRoot = await DownloadJSONFile<JSONRoot>(_remoteBaseURL + _rootFile, _rootFile);
            JSONRoot localRoot = null;
            
            if (downloadMethod == DownloadMethod.COMPLETE) {
				// One progress step per download stage: the root, each language, the images file
				// and a final step. With 3 languages this is 1 / (1+1+3+1+1+1) = 1/8, so each step
				// adds 12.5 percent.
				this._progressIncrement = 1f / (1f + 1f + remoteRoot.Langentries.Count + 1f + 1f + 1f);
			} else {
				try {
					localRoot = _loader.LoadRoot(basePath);
				} catch (JSONLoader.JSONLoaderException) {
					// Local db corrupted -> do complete download.
					downloadMethod = DownloadMethod.COMPLETE;
					this._progressIncrement = 1f / (1f + 1f + remoteRoot.Langentries.Count + 1f + 1f + 1f);
				}
				// With 3 languages: 1 / (1+3+1+1+1) = 1/7, about 14.3 percent per step, one step
				// fewer than a complete download.
				this._progressIncrement = 1f / (1f + remoteRoot.Langentries.Count + 1f + 1f + 1f);
			}
			// This first step accounts for the root downloaded above.
			this._progressPrecise += this._progressIncrement;

			// Move master db temp to work with
			if (Directory.Exists(_localPathTemp)) {
				// Clears leftovers of an earlier run, including the root just downloaded into it,
				// which is fetched again below.
				Directory.Delete(_localPathTemp, true);
			}
			Directory.CreateDirectory(_localPathTemp);

			if (downloadMethod == DownloadMethod.COMPLETE)
			{
				// A complete download works on a full copy of the local folder (images included),
				// which the downloads then overwrite; an asset library has no folder to copy.
				DirectoryCopy(_localPath, _localPathTemp, true);
			} 
			else 
			{
				File.WriteAllText(_localPathTemp + _rootFile, JsonConvert.SerializeObject(remoteRoot));
			}
			this._progress = (int) (this._progressPrecise * 100f);
			// Fetches the root again into the staging folder, replacing the copied or serialized
			// one, so the committed root is the server's own file.
			await DownloadJSONFile(_remoteBaseURL + _rootFile, _rootFile);

			// The list of language files comes from the remote root, not from disk, where the temp
			// folder also holds the root and images files.
			string[] languageFiles;
			languageFiles = new string[remoteRoot.Langentries.Count];
			for (int i = 0; i < remoteRoot.Langentries.Count; i++)
				languageFiles[i] = remoteRoot.Langentries[i].LangFile;

            this._progressMaxFilesToDownload = languageFiles.Length + 1;
			this._progress = (int)(this._progressPrecise * 100f);	

			foreach (string entryName in languageFiles)
			{
                LanguageEntry remoteLang = remoteRoot.Langentries.Find(x => x.LangFile.Equals(entryName));
                LanguageEntry localLang = null;
                if (downloadMethod == DownloadMethod.DIFF_TIMESTAMP)
                    localLang = localRoot.Langentries.Find(x => x.LangFile.Equals(entryName));

                // Continue as is in fallback case and only check if changes are found
                if (downloadMethod == DownloadMethod.COMPLETE || 
                    localLang == null ||
                    (localLang.Timestamp <= remoteLang.Timestamp))
                {
                    // The test is <=, so equal timestamps also download and only a strictly newer
                    // local file is skipped. In a complete download every file is fetched and
                    // overwrites the copy made by DirectoryCopy.
                    await DownloadJSONFile<JSONLanguage>(_remoteBaseURL + _remotePathChildren + remoteLang.LangFile, remoteLang.LangFile);
                }

				// Each language adds one step whether it was downloaded or skipped, so the bar
				// advances evenly.
				this._progressPrecise += this._progressIncrement;
				this._progress = (int)(this._progressPrecise * 100f);
			}

            // Download images
            JSONImage remoteImage, localImage = null;
            // The images index is fetched in both modes because DownloadImages needs the remote
            // list.
            remoteImage = await DownloadJSONFile<JSONImage>(_remoteBaseURL + _remotePathChildren + CommonConsts.JSON.LOCAL_IMAGES_FILENAME, CommonConsts.JSON.LOCAL_IMAGES_FILENAME);
            if (downloadMethod == DownloadMethod.DIFF_TIMESTAMP)
            {
                // Read from the live data; DownloadImages skips each image that matches an entry
                // here with the same timestamp.
                localImage = _loader.LoadImages(basePath);
            }

            if (downloadMethod == DownloadMethod.COMPLETE)
			{         
				// The complete path reports 100 percent before fetching images, the diff path only
				// after; image downloads add no steps of their own.
				this._progressPrecise = 1f;
				this._progress = (int)(this._progressPrecise * 100f);

                // Download images default categories - new images with timestamp newer than local version
                await DownloadImages(DownloadMethod.COMPLETE, remoteImage);
            }
			else
			{
                // Download images based on local images for each image category
                await DownloadImages(DownloadMethod.DIFF_TIMESTAMP, remoteImage, localImage);
				this._progressPrecise = 1f;
				this._progress = (int)(this._progressPrecise * 100f);
            }

            // Commit JSON files that are newer timestamp, once every download is in
			foreach (string file in languageFiles)
			{
				// Language files commit before the images and the root last, so the root that
				// IsUpdateAvailable compares only changes once the other files are in place.
				this.CommitFile(AddTrailingDirectorySeparator(_localPath), AddTrailingDirectorySeparator(_localPathTemp), file);
			}
            CommitFile(AddTrailingDirectorySeparator(_localPath), AddTrailingDirectorySeparator(_localPathTemp), CommonConsts.JSON.LOCAL_IMAGES_FILENAME);
			// Same-named live images are replaced and others stay, so in a diff the unchanged live
			// images are kept.
			DirectoryMove(_localPathTemp + _localPathImages, AddTrailingDirectorySeparator(_localPath) + _localPathImages, true);
            
			// Load master db from temp and commit files
			if (System.IO.File.Exists(_localPathTemp + _rootFile))
			{
				// File.Delete does not throw for a missing file, so this also works on a first
				// download with no live root.
				System.IO.File.Delete(_localPath + _rootFile);
				System.IO.File.Move(_localPathTemp + _rootFile, _localPath + _rootFile);
			}
        }

        /// <summary>
        /// Images go into the temp images folder, which ExecDownload moves over the live one.
        /// </summary>
        private async Task DownloadImages(DownloadMethod method, JSONImage newImages, JSONImage oldImages = null)
        {
            // Download all image categories - images with timestamp newer than local version
            int categoryCount = 0;
            string destPath = AddTrailingDirectorySeparator(_localPathTemp + _localPathImages);
            if (!Directory.Exists(destPath))
                Directory.CreateDirectory(destPath);
            // oldImages must be given for DIFF_TIMESTAMP; matching uses ImageObject.Equals as that
            // type defines it. A COMPLETE pass fetches every listed image.
            foreach (ImageObject imageObject in newImages.Image_Object)
            {
                this._progress = (int)(this._progressPrecise * 100f);

                categoryCount++;

                // Skip unchanged images when comparing timestamps
                if (method != DownloadMethod.COMPLETE)
                {
                    // Check timestamps
                    if (oldImages.Image_Object.Exists(x => x.Equals(imageObject) && x.Timestamp == imageObject.Timestamp))
                        continue;
                }

                // Rejects a filename that would resolve outside the staging images folder, such as
                // one containing "..".
                EnsureInsideFolder(destPath, imageObject.Filename);
                // With children path "data/" and file "a.png" the URL ends in "data/Images/a.png".
                await DownloadImage(destPath + imageObject.Filename, _remoteBaseURL + _remotePathChildren + "Images/" + imageObject.Filename);
            }
            // Resets the shared retry budget once every image is in.
            _retries = 0;
        }

        /// <summary>
        /// Writes the body to fullPathToFile only for a success status. An IOException, whatever
        /// raised it, becomes ERROR_FILE_IO without a retry. Any other failure, such as an HTTP
        /// error, an error status or the timeout, is retried after 7 seconds by a recursive call,
        /// until MAX_RETRIES failures have been counted in the run.
        /// </summary>
        private async Task DownloadImage(string fullPathToFile, string remoteUrl) {
            if (_connectionLost || _cancelTokenSource.IsCancellationRequested)
                throw new JSONDownloadException(JSONDownloadExceptionType.ABORT_REQUESTED);
            if (DownloadProgressFileEvent != null)
            {
                this.DownloadProgressFileEvent(this, remoteUrl);
            }
            try {
                HttpResponseMessage downloadResult = await _httpClient.GetAsync(remoteUrl);
                // An error status such as not found is retried like a failed request, not stored.
                downloadResult.EnsureSuccessStatusCode();
                // A failed status leaves no file; a failure during the copy can leave a partial
                // one, which File.Create truncates on the retry.
                using (FileStream nativeFile = System.IO.File.Create (fullPathToFile)) {
                    using (Stream downloadStream = await downloadResult.Content.ReadAsStreamAsync ()) {
                        await downloadStream.CopyToAsync (nativeFile);
                    }
                }
            } catch (IOException ex) {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                throw new JSONDownloadException(JSONDownloadExceptionType.ERROR_FILE_IO, ex);                             
            } catch {
				if (_connectionLost || _cancelTokenSource.IsCancellationRequested)
					throw new JSONDownloadException (JSONDownloadExceptionType.ABORT_REQUESTED);
				// wait before retrying to not overload server
				if (_retries < MAX_RETRIES) {
					_retries++;
					// With the full budget, one failing file is tried 6 times, waiting 5 × 7 = 35
					// seconds in all between attempts, plus up to 10 seconds for each attempt that
					// times out.
					await Task.Delay(7000);
					await this.DownloadImage(fullPathToFile, remoteUrl); 
				} else
					throw new JSONDownloadException(JSONDownloadExceptionType.ERROR_MAX_RETRIES_REACHED);
			}
		}

		/// <summary>
		/// Follows the same abort, retry and error rules as DownloadImage, but always writes to the
		/// staging folder plus localRelativePathToFile, checked to stay inside it.
		/// </summary>
		private async Task DownloadJSONFile(string remoteUrl, string localRelativePathToFile) {												
			if (_connectionLost || _cancelTokenSource.IsCancellationRequested)
				throw new JSONDownloadException(JSONDownloadExceptionType.ABORT_REQUESTED);
			EnsureInsideFolder(_localPathTemp, localRelativePathToFile);
			if (DownloadProgressFileEvent != null)
			{
				this.DownloadProgressFileEvent(this, remoteUrl);
			}
			try {
				HttpResponseMessage downloadResult = await _httpClient.GetAsync(remoteUrl);
				// An error status such as not found is retried like a failed request, not stored.
				downloadResult.EnsureSuccessStatusCode();
				// JSON files are always written into the temp folder, never directly into the live
				// folder. A finished update removed it, so it is made again.
				Directory.CreateDirectory(_localPathTemp);
				using (FileStream nativeFile = System.IO.File.Create (_localPathTemp + localRelativePathToFile)) {
					using (Stream downloadStream = await downloadResult.Content.ReadAsStreamAsync ()) {
                        await downloadStream.CopyToAsync (nativeFile);
					}
				}
            } catch (IOException ex) {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                throw new JSONDownloadException(JSONDownloadExceptionType.ERROR_FILE_IO, ex);                             
            } catch {
				if (_connectionLost || _cancelTokenSource.IsCancellationRequested)
					throw new JSONDownloadException (JSONDownloadExceptionType.ABORT_REQUESTED);
				// wait before retrying to not overload server
				if (_retries < MAX_RETRIES) {
					_retries++;
					await Task.Delay(7000);
					await this.DownloadJSONFile(remoteUrl, localRelativePathToFile); 
				} else
					throw new JSONDownloadException(JSONDownloadExceptionType.ERROR_MAX_RETRIES_REACHED);
			}
		}

        /// <summary>
        /// The file stays in the staging folder after parsing, so the returned object and the later
        /// commit come from the same text.
        /// </summary>
        private async Task<T> DownloadJSONFile<T>(string remoteUrl, string localRelativePathToFile)
        {
            await DownloadJSONFile (remoteUrl, localRelativePathToFile);
            string jsonString = System.IO.File.ReadAllText(_localPathTemp + localRelativePathToFile);
            return Deserialize<T>(jsonString);
        }

		private class UnixTimestampToDateTimeConverter : DateTimeConverterBase
		{
			/// <summary>
			/// Reads the token as milliseconds since the Unix epoch in UTC and returns local time:
			/// 90000 gives the epoch plus 90 seconds, shifted to the device's zone. The cast needs
			/// an integer token; a float or null fails, and Deserialize reports that as
			/// ERROR_DESERIALIZE.
			/// </summary>
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				DateTime val = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				val = val.AddMilliseconds((long)reader.Value);
				val = val.ToLocalTime();
				return val;
			}

			/// <summary>
			/// Writes nothing; the converter is only passed to DeserializeObject, and
			/// SerializeObject in ExecDownload uses Json.NET's default date format.
			/// </summary>
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
			}
		}

		/// <summary>
		/// Applies the converter to every DateTime in T; any failure, including null input, comes
		/// out as ERROR_DESERIALIZE with the cause as the inner exception.
		/// </summary>
		public static T Deserialize<T>(string stringContent)
		{
			try {
                return JsonConvert.DeserializeObject<T>(stringContent.Trim(), new UnixTimestampToDateTimeConverter());
			} catch (Exception ex) {
				throw new JSONDownloadException (JSONDownloadExceptionType.ERROR_DESERIALIZE, ex);
			}
		}

		/// <summary>
		/// Moves every file, replacing same-named files at the destination, and recurses when
		/// copySubDirs is set; the emptied source folders stay until the staging folder is deleted.
		/// </summary>
		private static void DirectoryMove(string sourceDirName, string destDirName, bool copySubDirs)
		{
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);
			DirectoryInfo[] dirs = dir.GetDirectories();

			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException(
					"Source directory does not exist or could not be found: "
					+ sourceDirName);
			}

			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}

			FileInfo[] files = dir.GetFiles();
			foreach (FileInfo file in files)
			{
				string temppath = Path.Combine(destDirName, file.Name);
                if (System.IO.File.Exists(temppath))
                    System.IO.File.Delete(temppath);
				file.MoveTo(temppath);
			}

			if (copySubDirs)
			{
				foreach (DirectoryInfo subdir in dirs)
				{
					string temppath = Path.Combine(destDirName, subdir.Name);
					DirectoryMove(subdir.FullName, temppath, copySubDirs);
				}
			}
		}

		/// <summary>
		/// Copies without overwrite, so a file already at the destination throws IOException;
		/// ExecDownload calls it on a freshly created staging folder, and DoUpdate reports the
		/// IOException as ERROR_FILE_IO.
		/// </summary>
		private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
		{
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);
			DirectoryInfo[] dirs = dir.GetDirectories();

			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException(
					"Source directory does not exist or could not be found: "
					+ sourceDirName);
			}

			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}

			FileInfo[] files = dir.GetFiles();
			foreach (FileInfo file in files)
			{
				string temppath = Path.Combine(destDirName, file.Name);
				file.CopyTo(temppath, false);
			}

			if (copySubDirs)
			{
				foreach (DirectoryInfo subdir in dirs)
				{
					string temppath = Path.Combine(destDirName, subdir.Name);
					DirectoryCopy(subdir.FullName, temppath, copySubDirs);
				}
			}
		}

		/// <summary>
		/// Copies an asset library, which has no folder to list, file by file as its root and
		/// images file name them: languages, images file and images. The root is left to the
		/// commit, so the copy is not taken for the library before an update is done.
		/// </summary>
		private void AssetCopy(string sourceDirName, string destDirName)
		{
			// Loader errors here are not caught in DoUpdate and pass to its caller.
			List<string> files = _loader.LoadRoot(sourceDirName).Langentries.ConvertAll(x => x.LangFile);
			files.Add(CommonConsts.JSON.LOCAL_IMAGES_FILENAME);
			// Image entries get the images subfolder prefix, so they are opened and written under
			// it, which is why that folder is created first.
			files.AddRange(_loader.LoadImages(sourceDirName).Image_Object.ConvertAll(x => _localPathImages + x.Filename));
			Directory.CreateDirectory(destDirName + _localPathImages);
			foreach (string file in files)
			{
				// Opened through the Android asset manager, so sourceDirName is an asset path, not
				// a file system path.
				using (Stream asset = Android.App.Application.Context.Assets.Open(sourceDirName + file))
				using (FileStream nativeFile = File.Create(destDirName + file))
					asset.CopyTo(nativeFile);
			}
		}

		/// <summary>
		/// Example: folder "/data/tmp/" and name "../x.json" resolve to "/data/x.json", which does
		/// not start with "/data/tmp/", so ERROR_FILE_IO is thrown. The comparison is ordinal and
		/// so case-sensitive.
		/// </summary>
		private static void EnsureInsideFolder(string folder, string fileName)
		{
			string fullFolder = AddTrailingDirectorySeparator(Path.GetFullPath(folder));
			string fullPath = Path.GetFullPath(folder + fileName);
			if (!fullPath.StartsWith(fullFolder, StringComparison.Ordinal))
				throw new JSONDownloadException(JSONDownloadExceptionType.ERROR_FILE_IO);
		}

		/// <summary>
		/// On Android "files" becomes "files/", while "files/" is returned unchanged; the path must
		/// not be empty.
		/// </summary>
		public static string AddTrailingDirectorySeparator(string path)
		{
			if (path.Substring(path.Length - 1, 1)[0] != System.IO.Path.DirectorySeparatorChar)
				return path = path + System.IO.Path.DirectorySeparatorChar;
			else
				return path;
		}
	}
}
