/*
 * Runs FtpUtils against a python3 process started on a free loopback port, checking that CheckFtp
 * succeeds with admin/admin and fails with another password. It also checks that ReaderFile
 * returns a local file's length, or 0 once the file is gone. The FTP test sets FtpUtils' static
 * fields before each CheckFtp call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace YCAssistant.Tests
{
    /// <summary>
    /// WPF does not run under Mono, so only FtpUtils' connect check and resume offset are tested here.
    /// </summary>
    public class FtpUtilsTests
    {
        [Fact]
        public void CheckFtpConnectsOnlyWithTheRightPassword()
        {
            // Port 0 lets the OS pick a free port; stopping the listener frees that number for the
            // server process.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Process server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "ftp_device.py \"" + folder + "\" " + port)
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            try
            {
                // Polls up to 100 times at 100 ms intervals (about 10 seconds) until the server
                // accepts a TCP connection.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        new TcpClient("127.0.0.1", port).Close();
                        break;
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
                FtpUtils._ftp = "127.0.0.1:" + port;
                FtpUtils._userName = "admin";
                FtpUtils._passWord = "admin";
                Assert.True(FtpUtils.CheckFtp());
                // Only the password changes, so a false result shows that bad credentials are
                // rejected.
                FtpUtils._passWord = "wrong";
                Assert.False(FtpUtils.CheckFtp());
            }
            finally
            {
                // The server is killed even if an assert fails, so neither it nor the temp folder
                // outlives the test.
                server.Kill();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ReaderFileGivesTheResumeOffset()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[4096]);
            // A 4096-byte file gives 4096, the offset where a download would resume.
            Assert.Equal(4096, FtpUtils.ReaderFile(path));
            File.Delete(path);
            Assert.Equal(0, FtpUtils.ReaderFile(path));
        }
    }
}
