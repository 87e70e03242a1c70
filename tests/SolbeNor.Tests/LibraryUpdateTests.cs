using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Telladex.Communication;
using Telladex.Core;
using Telladex.DataAccess;
using Telladex.Models;
using Xunit;
using static Telladex.Communication.JSONDownload;

// The repository, DuroLib and the storage location are process-wide and these tests swap the
// library under them, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolbeNor.Tests
{
    /// <summary>
    /// The stand-in library server (stubs/LibraryServer served by python3 -m http.server) on a free
    /// loopback port. The app reads SOLBENOR_LIBRARY_URL once, so the port is chosen and the
    /// variable set when the test assembly loads, before any test touches the app.
    /// </summary>
    static class LibraryServer
    {
        static readonly int Port = FreePort();
        static Process _process;

        public static readonly string Folder = Path.Combine(RepositoryRoot(), "stubs", "LibraryServer");

        [ModuleInitializer]
        internal static void PointTheAppAtTheServer()
        {
            Environment.SetEnvironmentVariable("SOLBENOR_LIBRARY_URL", "http://127.0.0.1:" + Port + "/");
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
        }

        /// <summary>Serves the stand-in's folder, or another one that a test wrote.</summary>
        public static void Start(string folder = null)
        {
            if (_process != null)
                return;
            var start = new ProcessStartInfo("python3", "-m http.server " + Port + " --bind 127.0.0.1 --directory \"" + (folder ?? Folder) + "\"")
            {
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            _process = Process.Start(start);
            // The server logs every request; the pipes are drained so it never blocks on them.
            _process.ErrorDataReceived += (s, e) => { };
            _process.OutputDataReceived += (s, e) => { };
            _process.BeginErrorReadLine();
            _process.BeginOutputReadLine();
            for (var waited = Stopwatch.StartNew(); ; Thread.Sleep(50))
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException) when (waited.Elapsed < TimeSpan.FromSeconds(20) && !_process.HasExited)
                {
                }
            }
        }

        public static void Stop()
        {
            if (_process == null)
                return;
            _process.Kill();
            _process.WaitForExit();
            _process = null;
        }

        static int FreePort()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string RepositoryRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "SolbeNor.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }

    /// <summary>
    /// The library update as the app runs it (DuroLib.IsUpdateAvailable, DoUpdate with the
    /// diff method of UpdateActivity, AbortDownload), each test from a fresh install whose
    /// library is the shipped asset, against the stand-in server with its newer library.
    /// </summary>
    public class LibraryUpdateTests : IDisposable
    {
        /// <summary>As UpdateCheck asks: only libraries older than this count.</summary>
        static readonly TimeSpan Offset = new TimeSpan(CommonConsts.JSON.DAYS_TO_DOWNLOAD, 0, 0, 0);

        public LibraryUpdateTests()
        {
            // Nothing downloaded yet into the temporary home: the app reads its asset library.
            Directory.Delete(Path.Combine(TestHome.Personal, "durolib"), true);
            LibraryServer.Start();
            Restart();
        }

        public void Dispose()
        {
            LibraryServer.Stop();
        }

        /// <summary>
        /// As at an app start: a new repository looks where the library is, and a new DuroLib is
        /// built on the path it found.
        /// </summary>
        static void Restart()
        {
            var repository = (TelladexRepository)Activator.CreateInstance(typeof(TelladexRepository), nonPublic: true);
            TelladexRepository.Instance.LastDuroLibPath.Value = repository.LastDuroLibPath.Value;
            typeof(DuroLib).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(typeof(DuroLib), nonPublic: true));
            Assert.NotNull(DuroLib.Instance.CurrentLanguage);
        }

        static DuroLibCookItem Carrots()
        {
            return (DuroLibCookItem)DuroSearch.Instance.SearchForID("1002");
        }

        static void AssertTheShippedLibrary()
        {
            Assert.Equal(DuroLibStorageLocation.ASSET, AndroidConsts.Instance.StorageLocation);
            Assert.Equal("Karotten", Carrots().Caption);
            Assert.Equal(CommonConsts.JSON.LOCAL_LIB_INITIAL + "images/carrots.png", Carrots().IconPath);
            Assert.True(Utils.DuroLibImageAvailable(Carrots().IconPath));
        }

        static void AssertTheNewerLibrary()
        {
            Assert.Equal(DuroLibStorageLocation.LOCAL_STORAGE, AndroidConsts.Instance.StorageLocation);
            Assert.Equal("Rüebli", Carrots().Caption);
            Assert.Equal(TimeSpan.FromMinutes(4), Carrots().Variants[0].Duration);
            Assert.Equal(CommonConsts.JSON.LOCAL_LIB_DOWNLOADED + "images/carrots_2.png", Carrots().IconPath);
            Assert.Equal(File.ReadAllBytes(Path.Combine(LibraryServer.Folder, "telladex-comfort-app", "Images", "carrots_2.png")),
                File.ReadAllBytes(Carrots().IconPath));
            // An image the update left as it was is there too.
            Assert.True(Utils.DuroLibImageAvailable(DuroLib.Instance.CookTimesHead().Item.IconPath));
        }

        [Fact]
        public async Task TheCheckFindsTheNewerLibraryAndNothingAfterTheUpdate()
        {
            Assert.True(await DuroLib.Instance.IsUpdateAvailable(TelladexRepository.Langcode, Offset));
            Assert.True(DuroLib.Instance.UpdateAvailable);

            await DuroLib.Instance.DoUpdate(DownloadMethod.DIFF_TIMESTAMP);

            Assert.False(DuroLib.Instance.UpdateAvailable);
            Assert.False(await DuroLib.Instance.IsUpdateAvailable(TelladexRepository.Langcode, Offset));
            // The check compares the language it is asked for, which the server lacks.
            var error = await Assert.ThrowsAsync<JSONDownloadException>(() => DuroLib.Instance.IsUpdateAvailable("fr", Offset));
            Assert.Equal(JSONDownloadExceptionType.ERROR_LANGUAGE_NA, error.ExType);
        }

        [Fact]
        public async Task TheUpdateReplacesTheEntryAndItsImageAndSurvivesARestart()
        {
            AssertTheShippedLibrary();

            await DuroLib.Instance.DoUpdate(DownloadMethod.DIFF_TIMESTAMP);

            AssertTheNewerLibrary();
            Restart();
            AssertTheNewerLibrary();
            Assert.False(await DuroLib.Instance.IsUpdateAvailable(TelladexRepository.Langcode, Offset));
        }

        [Fact]
        public async Task AnAbortKeepsTheOldLibraryAndSaysSoAndARetryWorks()
        {
            // The user aborts once the language file is in.
            JSONDownload.DownloadProgressUpdate abort = (sender, percentage) =>
            {
                if (percentage >= 40)
                    DuroLib.Instance.AbortDownload();
            };
            DuroLib.Instance.DownloadProgress += abort;
            var error = await Assert.ThrowsAsync<JSONDownloadException>(() => DuroLib.Instance.DoUpdate(DownloadMethod.DIFF_TIMESTAMP));
            DuroLib.Instance.DownloadProgress -= abort;

            Assert.Equal(JSONDownloadExceptionType.ABORT_REQUESTED, error.ExType);
            Assert.False(DuroLib.Instance.DownloadActive);
            AssertTheShippedLibrary();
            Restart();
            AssertTheShippedLibrary();

            await DuroLib.Instance.DoUpdate(DownloadMethod.DIFF_TIMESTAMP);
            AssertTheNewerLibrary();
        }

        [Fact]
        public async Task AnUnreachableServerKeepsTheOldLibraryAndReportsTheErrorAndARetryWorks()
        {
            LibraryServer.Stop();

            var error = await Assert.ThrowsAsync<JSONDownloadException>(() => DuroLib.Instance.DoUpdate(DownloadMethod.DIFF_TIMESTAMP));

            Assert.Equal(JSONDownloadExceptionType.ERROR_MAX_RETRIES_REACHED, error.ExType);
            Assert.False(DuroLib.Instance.DownloadActive);
            AssertTheShippedLibrary();

            LibraryServer.Start();
            await DuroLib.Instance.DoUpdate(DownloadMethod.DIFF_TIMESTAMP);
            AssertTheNewerLibrary();
        }

        [Fact]
        public async Task AnImageTheServerDoesNotHaveFailsTheUpdateAndKeepsTheOldLibrary()
        {
            // The server's newer library names the new image, which it answers with not found.
            string folder = Directory.CreateTempSubdirectory("solbenor-server-").FullName;
            Directory.CreateDirectory(Path.Combine(folder, "telladex-comfort-app"));
            foreach (string file in new[] { "telladex-comfort-app.json", "telladex-comfort-app/de-ch.json", "telladex-comfort-app/images.json" })
                File.Copy(Path.Combine(LibraryServer.Folder, file), Path.Combine(folder, file));
            LibraryServer.Stop();
            LibraryServer.Start(folder);

            var error = await Assert.ThrowsAsync<JSONDownloadException>(() => DuroLib.Instance.DoUpdate(DownloadMethod.DIFF_TIMESTAMP));

            Assert.Equal(JSONDownloadExceptionType.ERROR_MAX_RETRIES_REACHED, error.ExType);
            AssertTheShippedLibrary();
        }
    }
}
