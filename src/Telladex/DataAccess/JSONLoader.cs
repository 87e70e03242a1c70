/*
 * Reads the library JSON files from a base path and deserializes them: the root index, the image
 * list and one file per language. I/O and deserialization failures become a JSONLoaderException
 * that carries the error kind. The constructor stores the downloaded and initial roots with
 * trailing separators. The private helpers compare a downloaded set against the initial one and
 * remove the downloaded folder.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Telladex.Communication;
using Telladex.Core;
using Telladex.Models.JSON;
using Telladex.Models;

namespace Telladex.DataAccess
{
	public sealed class JSONLoader
	{
		private string _rootPathDownloaded;
		private string _rootPathInitial;

		public JSONLoader (string rootPathDownloaded, string rootPathInitial)
		{
			_rootPathDownloaded = JSONDownload.AddTrailingDirectorySeparator (rootPathDownloaded);
			_rootPathInitial = JSONDownload.AddTrailingDirectorySeparator (rootPathInitial);
		}

		public class JSONLoaderException : ApplicationException
		{
			public JSONLoaderException (LanguageLoaderExceptionType type)
			{
				ExType = type;
			}

			public JSONLoaderException (LanguageLoaderExceptionType type, Exception inner)
				: base(type.ToString (), inner)
			{
				ExType = type;
			}

			public LanguageLoaderExceptionType ExType {
				get;
				set;
			}
		}

		public enum LanguageLoaderExceptionType
		{
			// ReSharper disable InconsistentNaming
			ERROR_UNKNOWN,
			ERROR_FILE_IO,
			ERROR_DESERIALIZE,
			ERROR_NO_DATA_AVAILABLE
			// ReSharper restore InconsistentNaming
		}

		/// <summary>
		/// basePath is joined by plain concatenation, so it must already end with a directory
		/// separator.
		/// </summary>
		public JSONImage LoadImages (string basePath)
		{
			return Load<JSONImage> (basePath + CommonConsts.JSON.LOCAL_IMAGES_FILENAME);
		}

		public JSONLanguage LoadLanguage (string langcode, string basePath)
		{
			return Load<JSONLanguage> (basePath + langcode + CommonConsts.JSON.FILE_EXTENSION);
		}

		public JSONRoot LoadRoot (string basePath)
		{
			return Load<JSONRoot> (basePath + CommonConsts.JSON.ROOT_FILENAME);
		}

		public string InitialOrDownloadedPath {
			get {
				return _rootPathDownloaded;
			}
		}

		/// <summary>
		/// Only IOException and JSONDownloadException are wrapped; any other exception from reading
		/// or parsing propagates unchanged.
		/// </summary>
		private T Load<T> (String path)
		{
			string rawJSON;

			try {
				rawJSON = SolbeNor.Utils.LoadDuroJSONFile (path);
			} catch (IOException e) {
				throw new JSONLoaderException (LanguageLoaderExceptionType.ERROR_FILE_IO, e);
			}

			try {
				return JSONDownload.Deserialize<T> (rawJSON);
			} catch (JSONDownload.JSONDownloadException e) {
				throw new JSONLoaderException (LanguageLoaderExceptionType.ERROR_DESERIALIZE, e);
			}
		}

		/// <summary>
		/// Returns false if any downloaded file fails to load or parse, or if a language's
		/// downloaded timestamp is older than its initial one. A language absent from the initial
		/// root is accepted. Example: initial 200 and downloaded 150 give false.
		/// </summary>
		private Boolean TestAndCompareJSONs (String rootPathInitial, String rootPathDownloaded)
		{
			try {
				/* Test if new JSONs are deserializable. */
				var jsonImage = Load<JSONImage> (rootPathDownloaded + CommonConsts.JSON.LOCAL_IMAGES_FILENAME);
				var jsonRootDownloaded = Load<JSONRoot> (rootPathDownloaded + CommonConsts.JSON.ROOT_FILENAME);

				JSONRoot jsonRootInitial = Load<JSONRoot> (rootPathInitial + CommonConsts.JSON.ROOT_FILENAME);

				foreach (var item in jsonRootDownloaded.Langentries) {

					// Loaded only so that a parse failure reaches the catch below.
					JSONLanguage language = 
						Load<JSONLanguage> (rootPathDownloaded + item.Langcode + CommonConsts.JSON.FILE_EXTENSION);

					var rootItem = jsonRootInitial.Langentries.Find (x => x.Langcode.Equals (item.Langcode));

					if (rootItem != null && rootItem.Timestamp > item.Timestamp) {
						return false;
					}
				}
			} catch (Exception) {
				return false;
			}

			return true;
		}

		private void DeleteDownloaded ()
		{
			try {
				// Recursive delete; a missing folder or any other failure is ignored.
				Directory.Delete (_rootPathDownloaded, true);
			} catch (Exception) {
			}

			DebugPrinter.WriteLine ("downloaded deleted");
		}
	}
}
