/*
 * Checks PortChecker against a port this process holds. While the listener runs, the port is in
 * use and owned by this process; after Stop it is free and can be handed out again.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using SoltaVo.Windows.Framework.DeviceListener.UsbSdkListener;
using Xunit;

namespace SoltaVo.Windows.Framework.DeviceListener.Tests
{
    public class PortCheckerTests
    {
        [Fact]
        public void PortWithListenerIsInUseAndNamesItsProcess_FreedPortIsAvailable()
        {
            // Stubs puts the cmd.exe stand-in on PATH.
            Assert.NotNull(Stubs.Root);
            // Port 0 lets the system pick a free loopback port, which is read back from
            // LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                Assert.True(PortChecker.IsPortInUse(port));
                // The listener belongs to this test process, so its ID, as a string, is the
                // expected owner.
                Assert.Equal(Process.GetCurrentProcess().Id.ToString(), PortChecker.GetProcessIdWhichUsedPort(port));
            }
            finally
            {
                listener.Stop();
            }

            Assert.False(PortChecker.IsPortInUse(port));
            Assert.Equal(string.Empty, PortChecker.GetProcessIdWhichUsedPort(port));
            // When the range starts at the freed port, that port comes back as the first available
            // one.
            Assert.Equal(port, PortChecker.GenerateAvailablePort(port, port + 1));
        }
    }
}
