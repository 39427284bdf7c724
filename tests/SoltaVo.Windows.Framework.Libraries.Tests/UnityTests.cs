/*
 * Exercises GlobalFun.GetStringFromUrl against a local HTTP server, checking its UTF-8 decoding
 * and the WebException status callers rely on. It also checks that the shared ContainerManager
 * finds services by name, with a later registration replacing an earlier one, and with a type
 * mismatch or an unknown name giving null.
 */
using System.Net;
using System.Text;
using SoltaVo.Windows.Framework.Unity;
using Xunit;

namespace SoltaVo.Windows.Framework.Libraries.Tests
{
    public class UnityTests
    {
        [Fact]
        public void GetStringFromUrl_ReturnsUtf8Body()
        {
            using (var server = new LocalHttpServer())
            {
                // The body holds non-ASCII characters, so the round trip only passes if the
                // response is decoded as UTF-8.
                server.Add("/plugins.json", Encoding.UTF8.GetBytes("[{\"PluginID\":\"刷机\"}]"));

                Assert.Equal("[{\"PluginID\":\"刷机\"}]", GlobalFun.GetStringFromUrl(server.BaseUrl + "plugins.json"));
            }
        }

        [Fact]
        public void GetStringFromUrl_Failing_ThrowsWebExceptionWithItsCause()
        {
            // PluginCheckVersion tells a network failure from other failures by this status.
            using (var server = new LocalHttpServer())
            {
                var missing = Assert.Throws<WebException>(() => GlobalFun.GetStringFromUrl(server.BaseUrl + "missing.json"));
                Assert.Equal(WebExceptionStatus.ProtocolError, missing.Status);
            }
            // FreePort gives the port for this request, and the request must fail while connecting
            // rather than with an HTTP error status.
            var closed = Assert.Throws<WebException>(() => GlobalFun.GetStringFromUrl("http://127.0.0.1:" + LocalHttpServer.FreePort() + "/plugins.json"));
            Assert.Equal(WebExceptionStatus.ConnectFailure, closed.Status);
        }

        [Fact]
        public void ContainerManager_FindsRegisteredServiceByName()
        {
            var logger = new object();
            // The name is registered twice and the Same asserts expect the second object; the name
            // is kept unique because Instance is shared between tests.
            ContainerManager.Instance.RegisterService("logger-test", new object());
            ContainerManager.Instance.RegisterService("logger-test", logger);

            Assert.Same(logger, ContainerManager.Instance.GetService("logger-test"));
            Assert.Same(logger, ContainerManager.Instance.GetService<object>("logger-test"));
            Assert.Null(ContainerManager.Instance.GetService<string>("logger-test"));
            Assert.Null(ContainerManager.Instance.GetService("not-registered"));
        }
    }
}
