/*
 * Sharing tests that start the ShareServer as a separate process, upload a saved world over HTTP
 * and let a second game download it under another name. A second test checks the error and the
 * missing file when nothing answers, and a third checks IPManager.GetIP against the machine's
 * network interfaces.
 */
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Xunit;
using static Beams.Tests.Play;

namespace Beams.Tests;

// Sharing: a world saved, sent to the ShareServer, downloaded by another game under another name and loaded;
// an unreachable host logs the error and writes nothing. This machine's address: IPManager.GetIP.
public class ShareTests
{
    /// <summary>
    /// Markers, joints and beams in printed order, to compare two worlds line by line.
    /// </summary>
    private static string[] Parts(string output) => Lines(output, "Marker ").Concat(Lines(output, "Joint ")).Concat(Lines(output, "Beam ")).ToArray();

    [Fact]
    public async Task ADownloadedWorldLoadsAsItWasSaved()
    {
        // One folder is shared by both runs, so the second game downloads and loads next to the
        // first game's save.
        var folder = Directory.CreateTempSubdirectory("beams").FullName;
        var made = Run($"{NewWorld}; {Tool("beam")}; {Click(0, 0, 0)}; {Click(2, 0, 0)}; wait 0.1; show; click pause; type nameFile w1; click save", folder);
        var saved = Path.Combine(folder, "Beams_Data", "Save", "w1.json");
        Assert.True(File.Exists(saved), made);
        Assert.Equal(2, Lines(made, "Joint ").Length);

        var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "ShareServer.dll")}\"") { RedirectStandardOutput = true });
        try
        {
            // The server's first output line is taken as the sign that it is ready to accept the
            // upload; thirty seconds is the wait limit.
            Assert.NotNull(await server.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30)));
            using var client = new HttpClient();
            var put = await client.PutAsync("http://127.0.0.1:8079/Share", new ByteArrayContent(File.ReadAllBytes(saved)));
            Assert.True(put.IsSuccessStatusCode);

            // The share button downloads from the host typed in urlText and stores the result
            // under fileName, here w2, which is then loaded by name.
            var loaded = Run($"type urlText 127.0.0.1; type fileName w2; click share; wait 0.1; {NewWorld}; click pause; type nameFile w2; click load; wait 1.5; show", folder);
            Assert.Equal(File.ReadAllText(saved), File.ReadAllText(Path.Combine(folder, "Beams_Data", "Save", "w2.json")));
            Assert.Contains("w2.json", loaded);
            // The downloaded file matches byte for byte, and the loaded world prints the same
            // parts as the one first built.
            Assert.Equal(Parts(made), Parts(loaded));
        }
        finally
        {
            // Killing the server in finally stops it even when an assertion fails, so it does not
            // outlive the test.
            server.Kill();
            server.WaitForExit();
        }
    }

    [Fact]
    public void AHostWhereNothingListensLogsTheErrorAndWritesNothing()
    {
        var folder = Directory.CreateTempSubdirectory("beams").FullName;
        // Nothing listens on the typed host, so the download fails with a connection error and no
        // w3 file is written.
        var output = Run("type urlText 127.0.0.1; type fileName w3; click share; wait 0.1", folder);
        Assert.Contains("Cannot connect to destination host", output);
        Assert.False(File.Exists(Path.Combine(folder, "Beams_Data", "Save", "w3.json")));
    }

    [Fact]
    public void GetIPIsAnIPv4AddressOfAnUpEthernetOrWifiInterface()
    {
        var ip = IPManager.GetIP(ADDRESSFAM.IPv4);
        var mine = NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType is NetworkInterfaceType.Ethernet or NetworkInterfaceType.Wireless80211)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses).Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
            .Select(a => a.Address.ToString());
        // GetIP may return an empty string; otherwise it must be an IPv4 address of an Ethernet or
        // Wi-Fi interface that is up.
        Assert.True(ip == "" || mine.Contains(ip), ip);
    }
}
