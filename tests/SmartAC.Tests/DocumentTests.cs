/*
 * Taps the how-to-add-AC button on the start screen and checks that the PDF viewer page fetched
 * the English guide from the cloud's content path, with a 200 PDF response and no busy marker left
 * on screen.
 */
using System.Linq;
using Xunit;

namespace SmartAC.Tests
{
    public class DocumentTests : PhoneTest
    {
        [Fact]
        public void HowToAddAcOpensTheGuideFromTheContentStore()
        {
            StartCloud();
            StartApp();
            var start = Phone.WaitFor(Resx.AppResources.HowtoaddAC);
            // A line such as "[7] button: ..." gives "[7" after Split(']')[0], and TrimStart('[')
            // leaves "7", the item index that the tap command takes.
            var item = start.Split('\n').First(line => line.Contains("button: " + Resx.AppResources.HowtoaddAC)).Split(']')[0].TrimStart('[');

            Phone.Do("tap " + item);

            Phone.WaitFor("PdfViewerPage");
            var shown = Phone.Printed.FirstOrDefault(line => line.StartsWith("[web] "));
            for (var i = 0; shown == null && i < 50; i++)
            {
                Phone.Do("wait 0.2");
                shown = Phone.Printed.FirstOrDefault(line => line.StartsWith("[web] "));
            }
            Assert.Equal("[web] " + Cloud.BaseUrl + "/content/help/HowToAddAC_english.pdf -> 200 application/pdf", shown);
            Assert.DoesNotContain("(busy)", Phone.Screen());
        }
    }
}
