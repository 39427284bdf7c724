/*
 * Drives UsbSdkHelper through a scripted run of USB SDK events written line by line to a named
 * pipe. The resulting status events land in a BlockingCollection, and the test takes them one at a
 * time. It checks the event order, the online device read back through GetExistsDevice, two phones
 * coming online back to back, and the offline state after the run ends. The handler is attached
 * before Initialize and Start so that no event is lost, and Stop leaves Instance null.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using SoltaVo.Windows.Framework.DeviceListener.usbsdk;
using SoltaVo.Windows.Framework.Services.Device;
using Xunit;

namespace SoltaVo.Windows.Framework.DeviceListener.Tests
{
    public class UsbSdkHelperTests
    {
        /// <summary>
        /// The USB SDK stand-in plays the lines written to a pipe; the phone's properties carry no
        /// IMEI, so the helper APK's message fills it before the device is reported online.
        /// </summary>
        [Fact]
        public async Task PlayedSequenceYieldsStatusEventsAndTheOnlineDevice()
        {
            Stubs.UsePhone("\"serial\": \"D1SERIAL\", \"imei\": \"867530900000001\", \"packages\": {}, "
                + "\"properties\": {\"ro.product.model\": \"K900\", \"ro.hardware\": \"clovertrail\", \"ro.serialno\": \"D1SERIAL\"}");
            // Deleting first lets mkfifo succeed when a pipe is left from an earlier run; with a
            // FIFO, lines reach the reader as the test writes them.
            string pipe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usbsdk-events");
            File.Delete(pipe);
            Process.Start("mkfifo", pipe).WaitForExit();
            Environment.SetEnvironmentVariable("IUSB_STUB_EVENTS", pipe);
            Environment.SetEnvironmentVariable("IUSB_STUB_DELAY_MS", "0");

            UsbSdkHelper watcher = UsbSdkHelper.Instance;
            BlockingCollection<DeviceEventArgs> events = new BlockingCollection<DeviceEventArgs>();
            watcher.DeviceStatusChanged += (sender, e) => events.Add(e);
            watcher.Initialize(Stubs.UsbSdkLibrary);
            // Start runs on a pool thread because it keeps reading until the run ends; the task is
            // checked after the writer closes.
            Task playing = Task.Run(() => watcher.Start());

            DeviceEventArgs online;
            // Opening a FIFO for writing blocks until a reader opens it, so this line waits until
            // Start has opened the pipe.
            using (StreamWriter writer = new StreamWriter(new FileStream(pipe, FileMode.Open, FileAccess.Write)))
            {
                // AutoFlush sends each line at once, so its event can be awaited right after
                // writing.
                writer.AutoFlush = true;
                writer.WriteLine("11025 {}");
                writer.WriteLine("11027 {\"down_progress\": 40}");
                // A progress that is no integer, and a second phone, raise no event.
                writer.WriteLine("11027 {\"down_progress\": \"12.5\"}");
                writer.WriteLine("11066 {}");
                writer.WriteLine("11068 {}");
                // Five lines are written but only three events are expected: driver download
                // start, progress 40 and device online.
                Assert.Equal(DeviceStatus.DownLoadDriverStart, Next(events).Status);
                DeviceEventArgs progress = Next(events);
                Assert.Equal(DeviceStatus.DownLoadDriverProgress, progress.Status);
                Assert.Equal(40, progress.Progress);
                online = Next(events);
                Assert.Equal(DeviceStatus.DeviceOnLine, online.Status);

                bool initializeFinish = false;
                // GetExistsDevice returns the device from the online event and sets the ref flag
                // to true.
                AndroidDevice device = (AndroidDevice)watcher.GetExistsDevice(ref initializeFinish);
                Assert.Same(online.Device, device);
                Assert.True(initializeFinish);
                // HWCode and MobileSN come from the properties, and the IMEI from the imei field
                // of the phone description.
                Assert.Equal(new[] { "K900", "clovertrail", "D1SERIAL", "867530900000001" }, new[] { device.ModelName, device.HWCode, device.MobileSN, device.IMEI });

                // A status while the device stays online leaves its check finished.
                writer.WriteLine("11037 {}");
                Assert.Equal(DeviceStatus.ConnectingDevice, Next(events).Status);
                Assert.Same(device, watcher.GetExistsDevice(ref initializeFinish));
                Assert.True(initializeFinish);

                // A second phone online during the first one's IMEI check: each check reports its own device.
                writer.WriteLine("11068 {}");
                writer.WriteLine("11068 {}");
                DeviceEventArgs first = Next(events), second = Next(events);
                Assert.Equal(new[] { DeviceStatus.DeviceOnLine, DeviceStatus.DeviceOnLine }, new[] { first.Status, second.Status });
                Assert.NotSame(first.Device, second.Device);

                writer.WriteLine("11042 {}");
            }

            // Waits up to 30 seconds for Start to return; if it does not, WhenAny gives back the
            // delay task and the assert fails.
            Assert.Same(playing, await Task.WhenAny(playing, Task.Delay(TimeSpan.FromSeconds(30))));
            File.Delete(pipe);
            // The offline event was raised as the run ended and is still waiting in the
            // collection.
            Assert.Equal(DeviceStatus.DeviceOffLine, Next(events).Status);
            Assert.Empty(events);
            // finished starts as true, so the assert shows that GetExistsDevice writes false when
            // no device is online.
            bool finished = true;
            Assert.Null(watcher.GetExistsDevice(ref finished));
            Assert.False(finished);

            watcher.Stop();
            Assert.Null(UsbSdkHelper.Instance);
        }

        private static DeviceEventArgs Next(BlockingCollection<DeviceEventArgs> events)
        {
            DeviceEventArgs next;
            // Each take waits at most 30 seconds and fails with this message rather than hanging
            // when an expected event never arrives.
            Assert.True(events.TryTake(out next, TimeSpan.FromSeconds(30)), "no further device event");
            return next;
        }
    }
}
