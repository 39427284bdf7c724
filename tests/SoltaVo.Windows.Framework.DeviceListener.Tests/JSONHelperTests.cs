/*
 * Checks that JSONHelper.stringify and parse round-trip a DeviceReader_SN_IMEI, that malformed or
 * null text parses to null instead of throwing, and that stringify of null gives an empty string.
 */
using SoltaVo.Windows.Framework.DeviceListener.UsbSdkListener;
using Xunit;

namespace SoltaVo.Windows.Framework.DeviceListener.Tests
{
    public class JSONHelperTests
    {
        [Fact]
        public void StringifyAndParseRoundTrip()
        {
            string json = JSONHelper.stringify(new DeviceReader_SN_IMEI { IMEI = "356938035643809", IMEI2 = "356938035643817", SN = "K900" });

            DeviceReader_SN_IMEI parsed = JSONHelper.parse<DeviceReader_SN_IMEI>(json);

            // Property names are written as declared, so the JSON key is SN.
            Assert.Contains("\"SN\":\"K900\"", json);
            Assert.Equal(new[] { "356938035643809", "356938035643817", "K900" }, new[] { parsed.IMEI, parsed.IMEI2, parsed.SN });
        }

        [Theory]
        [InlineData("{\"IMEI\" \"3569\"}")]
        [InlineData("IMEI=3569")]
        [InlineData(null)]
        public void MalformedTextParsesToNull(string text)
        {
            // Text missing a colon, text that is not JSON at all, and null each give null.
            Assert.Null(JSONHelper.parse<DeviceReader_SN_IMEI>(text));
        }

        [Fact]
        public void StringifyOfNullIsEmpty()
        {
            Assert.Equal(string.Empty, JSONHelper.stringify(null));
        }
    }
}
