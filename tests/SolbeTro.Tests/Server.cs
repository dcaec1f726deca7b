/*
 * Starts the TrackServer program as a separate dotnet process for one test, on a copy of its
 * sample data that the caller may edit first, and stops it again on disposal. The constructor
 * finds the newest built TrackServer.dll, writes the possibly changed data to a unique temp file,
 * picks a free loopback port, launches the process with that URL and data file, then polls the
 * port until it accepts a connection. Dispose kills the process tree and deletes the temp file.
 * The assembly attribute turns off parallel test runs.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Text.Json.Nodes;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SolbeTro.Tests
{
    /// <summary>
    /// The server stand-in, started on a free loopback port on the sample data, which a test may
    /// change first.
    /// </summary>
    public sealed class Server : IDisposable
    {
        /// <summary>
        /// The running server process, which is killed together with its child processes in
        /// Dispose.
        /// </summary>
        readonly Process mProcess;

        public string Url { get; }
        public string DataFile { get; }

        public static string Root
        {
            get
            {
                // Walks up from the test binary folder until one holds stubs/TrackServer. If none
                // does, GetDirectoryName ends at null and Path.Combine throws.
                string lFolder = AppContext.BaseDirectory;
                while (!Directory.Exists(Path.Combine(lFolder, "stubs", "TrackServer")))
                    lFolder = Path.GetDirectoryName(lFolder);
                return lFolder;
            }
        }

        public Server(Action<JsonObject> Change = null)
        {
            // Picks the most recently written TrackServer.dll among all build outputs under bin.
            // First throws if none has been built.
            string lBin = Path.GetDirectoryName(Directory.GetFiles(Path.Combine(Root, "stubs", "TrackServer", "bin"), "TrackServer.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTime).First());
            JsonObject lData = JsonNode.Parse(File.ReadAllText(Path.Combine(Root, "stubs", "TrackServer", "data.json"))).AsObject();
            // The edit is applied before the file is written, so the server reads the altered data
            // from its start.
            Change?.Invoke(lData);
            // A GUID in the name gives each server its own data file, so writes made in one test
            // do not carry into the next.
            DataFile = Path.Combine(Path.GetTempPath(), "solbetro-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(DataFile, lData.ToJsonString());

            // Port 0 lets the OS choose a free port. The listener is stopped at once so the child
            // process can bind that port.
            var lListener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            lListener.Start();
            int lPort = ((System.Net.IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();
            Url = $"http://127.0.0.1:{lPort}/";

            mProcess = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(lBin, "TrackServer.dll")}\" --urls {Url} --data \"{DataFile}\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            });
            mProcess.OutputDataReceived += (s, e) => { };
            // Reading both redirected streams asynchronously keeps their pipes drained, so the
            // child does not block on a full buffer.
            mProcess.BeginOutputReadLine();
            mProcess.BeginErrorReadLine();

            // Up to 100 tries 100 ms apart, about ten seconds in all. The first connect that
            // succeeds closes the probe client and returns.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using var lClient = new TcpClient("127.0.0.1", lPort);
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("The server stand-in did not start");
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree. WaitForExit comes before the delete so the
            // server no longer holds the data file.
            mProcess.Kill(true);
            mProcess.WaitForExit();
            File.Delete(DataFile);
        }
    }
}
