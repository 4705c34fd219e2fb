/*
 * Checks helpers without starting the phone: the encryption helper round-trips a string, the app's
 * resources load under their resource name, and the time-zone table maps a name to its offset.
 */
using System.Globalization;
using System.Resources;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Resx;
using Xunit;

namespace SmartAC.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void SecurityHelperDecryptsWhatItEncrypted()
        {
            var cipher = SecurityHelper.EncryptData("user@example.com");

            Assert.NotEqual("user@example.com", System.Text.Encoding.UTF8.GetString(cipher));
            Assert.Equal("user@example.com", SecurityHelper.DecryptData(cipher));
            // Whitespace-only input encrypts to an empty array, and an empty array decrypts to an
            // empty string.
            Assert.Empty(SecurityHelper.EncryptData("  "));
            Assert.Equal(string.Empty, SecurityHelper.DecryptData(new byte[0]));
        }

        [Fact]
        public void TranslateExtensionFindsTheResourcesUnderItsResourceId()
        {
            // TranslateExtension looks keys up by the name "SmartAC.Resx.AppResources".
            var resources = new ResourceManager("SmartAC.Resx.AppResources", typeof(AppResources).Assembly);

            Assert.Equal(AppResources.Login, resources.GetString("Login", CultureInfo.InvariantCulture));
            Assert.False(string.IsNullOrEmpty(AppResources.CopyRightsReserved));
        }

        [Fact]
        public void TimeZoneTableHasOneOffsetPerName()
        {
            Assert.Equal("+05:30", TimezoneOffset.MSOffsetTime["India Standard Time"]);
            // Half-hour offsets keep their sign and minutes, as with -03:30.
            Assert.Equal("-03:30", TimezoneOffset.MSOffsetTime["Newfoundland Standard Time"]);
        }
    }
}
