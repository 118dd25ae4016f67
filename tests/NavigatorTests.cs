/*
 * Drives the navigator control through real HTTP requests to the example site. Each test opens a
 * host page with a query string, then clicks buttons or posts back with a new query. It checks the
 * display text, the key=value; pairs and the alert messages that HostPage reads out of the
 * returned HTML. All tests share one SiteFixture server through the "site" collection, but each
 * starts from its own fresh GET.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NameSpaceX;
using Xunit;

namespace WebNavControlX.Tests
{
    // One test for each thing the control does for its host page, then the rules and error paths
    // those rest on.
    [Collection("site")]
    public class NavigatorTests
    {
        readonly SiteFixture Site;

        public NavigatorTests(SiteFixture site)
        {
            Site = site;
        }

        [Fact]
        public void ShowRendersPanelButtonsImagesAndFirstRecord()
        {
            HostPage page = Site.Open("Default.aspx");

            // The display reads position, two spaces, "of", three spaces, total: here the first of
            // the page's seven records.
            Assert.Equal("1  of   7", page.TextBox);
            Assert.Contains("Record: Ada", page.Html);
            // Spaces after the colon and semicolon are optional, so the check holds however the
            // style attribute is written out.
            Assert.Matches("background-color:Blue;[^\"]*width: ?373px; ?height: ?34px", page.Html);
            Assert.Contains("function ChangeImage(id)", page.Html);
            foreach (string name in new[] { "First", "Next", "FastForward", "FastReverse", "Previous", "Last" })
            {
                Assert.Contains("src=\"App_Themes/" + name + " Up.bmp\"", page.Html);
                // Both the Up and Down bitmap of every button must actually be served, not just
                // referenced.
                Assert.True(Site.Client.GetAsync("App_Themes/" + name + " Up.bmp").Result.IsSuccessStatusCode);
                Assert.True(Site.Client.GetAsync("App_Themes/" + name + " Down.bmp").Result.IsSuccessStatusCode);
            }
        }

        [Theory]
        [InlineData("dataset", "System.Data.DataSet")]
        [InlineData("datatable", "System.Data.DataTable")]
        [InlineData("datarow", "System.Data.DataRow")]
        [InlineData("strings", "System.String[]")]
        [InlineData("ints", "System.Int32[]")]
        [InlineData("list", "System.Collections.Generic.List`1[System.String]")]
        [InlineData("dictionary", "ASP.testpage_aspx+Names")]
        [InlineData("collection", "ASP.testpage_aspx+Items")]
        public void BindCountsEachKindOfObject(string kind, string objectName)
        {
            // Each kind of object is built with seven entries. The expected ObjectName is the
            // bound object's .NET type name, where + marks a type nested in the page class.
            HostPage page = Site.Open("TestPage.aspx?obj=" + kind + "&n=7");

            Assert.Equal("1  of   7", page.TextBox);
            Assert.Equal("7", page.State("TotalRecords"));
            Assert.Equal(objectName, page.State("ObjectName"));
            Assert.Empty(page.Alerts);
        }

        [Fact]
        public void BindOneBasedStartsAtOneAndCutsTheOffsetToTheTotal()
        {
            // With ten records counted from one, an offset of 40 is cut back to 10, the total.
            HostPage page = Site.Open("TestPage.aspx?n=10&onebased=1&offset=40");

            Assert.Equal("1  of   10", page.TextBox);
            Assert.Equal("1", page.State("FirstIndex"));
            Assert.Equal("1", page.State("CurrentIndex"));
            Assert.Equal("10", page.State("LastIndex"));
            Assert.Equal("10", page.State("RecordSkipOffset"));
        }

        [Theory]
        [InlineData("null", "The object is nothing and cannot be handled")]
        [InlineData("unsupported", "Unable to handle data object presented for new instance.")]
        public void BindReportsAnObjectItCannotCountAndStillRenders(string kind, string message)
        {
            // Size 3 is asked for so that the 470 by 45 panel proves the control still laid itself
            // out after the failed bind.
            HostPage page = Site.Open("TestPage.aspx?obj=" + kind + "&size=3");

            // Exactly one alert, carrying the text for that kind of object.
            Assert.Equal(new[] { message }, page.Alerts);
            Assert.Matches("width: ?470px; ?height: ?45px", page.Html);
            page.Click("NextRecordButton");
            Assert.Contains("NavX_NavControlPanel", page.Html);
            // Setting a total afterwards makes the control usable, and this response raises no
            // message.
            page.PostBack("TestPage.aspx?total=6");
            Assert.Equal("1  of   6", page.TextBox);
            Assert.Empty(page.Alerts);
        }

        [Fact]
        public void NavigateMovesWithEachButtonAndStopsAtTheEnds()
        {
            HostPage page = Site.Open("Default.aspx");
            // Each step lists a button, the display expected after it and the record name the host
            // shows. Fast moves go three records and stop at the ends: 5 goes to 7 rather than 8,
            // and 3 goes to 1 rather than 0. Next at 7 and Previous at 1 leave the position where
            // it is.
            var steps = new[]
            {
                new[] { "NextRecordButton", "2  of   7", "Grace" },
                new[] { "FastForwardButton", "5  of   7", "Dennis" },
                new[] { "FastForwardButton", "7  of   7", "Edsger" },
                new[] { "NextRecordButton", "7  of   7", "Edsger" },
                new[] { "PreviousRecordButton", "6  of   7", "Barbara" },
                new[] { "FastReverseButton", "3  of   7", "Linus" },
                new[] { "FastReverseButton", "1  of   7", "Ada" },
                new[] { "PreviousRecordButton", "1  of   7", "Ada" },
                new[] { "LastRecordButton", "7  of   7", "Edsger" },
                new[] { "FirstRecordButton", "1  of   7", "Ada" },
            };
            foreach (string[] step in steps)
            {
                page.Click(step[0]);
                Assert.Equal(step[1] + " " + step[2], page.TextBox + " " + Regex.Match(page.Html, "Record: (\\w+)").Groups[1].Value);
            }
        }

        [Fact]
        public void NavigateKeepsEachPageViewsOwnPosition()
        {
            // Two separate GETs give two page views with their own hidden fields, so each position
            // travels with its own posted state. The first view goes from 2 to 3, not on from the
            // second view's 7.
            HostPage first = Site.Open("Default.aspx");
            first.Click("NextRecordButton");
            HostPage second = Site.Open("Default.aspx");
            second.Click("LastRecordButton");

            first.Click("NextRecordButton");

            Assert.Equal("3  of   7", first.TextBox);
            Assert.Equal("7  of   7", second.TextBox);
        }

        [Fact]
        public void NavigateTwoNavigatorsOnOnePageEachOnItsOwnRecords()
        {
            HostPage page = Site.Open("TwoNavigators.aspx");

            // A name already holding $ is posted as is, so each navigator's own button is clicked.
            // Both move from 1 to 2, on totals of 5 and 9 in page order.
            page.Click("NavY$NextRecordButton");
            page.Click("NavX$NextRecordButton");

            var boxes = Regex.Matches(page.Html, "value=\"([^\"]*)\" maxlength").Cast<Match>().Select(m => m.Groups[1].Value);
            Assert.Equal(new[] { "2  of   5", "2  of   9" }, boxes);
        }

        [Fact]
        public void NavigateRaisesCurrentRecordChangeOnlyWhenThePositionMoves()
        {
            HostPage page = Site.Open("TestPage.aspx?n=5");

            // Changes is read from each response and goes back to 0 after being 1, so it reflects
            // only that postback's moves.
            page.Click("FirstRecordButton");
            Assert.Equal("0", page.State("Changes"));
            page.Click("LastRecordButton");
            Assert.Equal("1", page.State("Changes"));
            // Without onebased the five records run 0 to 4, so Last moves from 0 to 4.
            Assert.Equal("4", page.State("CurrentIndex"));
            Assert.Equal("0", page.State("PreviousIndex"));
            page.Click("LastRecordButton");
            Assert.Equal("0", page.State("Changes"));
        }

        [Fact]
        public void NavigateInAnAsyncPostbackRedrawsTheControlAndTheHostsRecord()
        {
            HostPage page = Site.Open("Default.aspx");

            // The delta is returned rather than kept in Html. It must hold the update panel's
            // segment with both the new display and the host's record text.
            string delta = page.AsyncClick("NextRecordButton");

            Assert.Contains("|updatePanel|NavX_UpdatePanelX|", delta);
            Assert.Contains("value=\"2  of   7\"", delta);
            Assert.Contains("Record: Grace", delta);
        }

        [Theory]
        [InlineData("7", "7", "1")]
        [InlineData("0", "1", "1")]
        [InlineData("25", "20", "1")]
        public void PositionByCodeClampsToTheRange(string current, string expected, string previous)
        {
            // On a one-based range of 20, 7 stays, 0 rises to 1 and 25 falls to 20, while
            // PreviousIndex stays at the first record.
            HostPage page = Site.Open("TestPage.aspx?n=20&onebased=1&current=" + current);

            Assert.Equal(expected, page.State("CurrentIndex"));
            Assert.Equal(previous, page.State("PreviousIndex"));
            Assert.Equal("20", page.State("LastIndex"));
            Assert.Equal(expected + "  of   20", page.TextBox);
        }

        [Fact]
        public void ChangeTheTotalTakesALargerOne()
        {
            HostPage page = Site.Open("TestPage.aspx?n=10&total=30");

            Assert.Equal("30", page.State("TotalRecords"));
            Assert.Equal("1  of   30", page.TextBox);
        }

        [Fact]
        public void ChangeTheTotalToASmallerOnePullsThePositionInside()
        {
            HostPage page = Site.Open("TestPage.aspx?n=10&onebased=1");
            page.Click("LastRecordButton");

            // The postback carries the view state from the click, so position 10 is pulled to the
            // new last index 4.
            page.PostBack("TestPage.aspx?n=10&onebased=1&total=4");

            Assert.Equal("4  of   4", page.TextBox);
            Assert.Equal("4", page.State("CurrentIndex"));
            Assert.Equal("4", page.State("LastIndex"));
        }

        [Fact]
        public void ChangeTheTotalToZeroIsRefusedWithItsMessage()
        {
            HostPage page = Site.Open("TestPage.aspx?n=10");

            // Zero is refused and TotalRecords keeps the 10 counted at bind. The message's upper
            // bound is Int32.MaxValue.
            page.PostBack("TestPage.aspx?n=10&total=0");

            Assert.Equal(new[] { "Total number of records must be greater than 0 and less than or equal to 2147483647." }, page.Alerts);
            Assert.Equal("10", page.State("TotalRecords"));
        }

        [Fact]
        public void ChangeTheTotalShowsLimitWhenTheTextIsTooLong()
        {
            // Positions are zero-based here, so 1000000 shows as 1000001, and the largest Int32
            // total shows as Limit.
            HostPage page = Site.Open("TestPage.aspx?n=10&total=2147483647&current=1000000");

            Assert.Equal("1000001  of   Limit", page.TextBox);
            Assert.Equal("2147483647", page.State("TotalRecords"));
        }

        [Theory]
        [InlineData("1", "1", "241px", "24px", "XX-Small")]
        [InlineData("0", "1", "241px", "24px", "XX-Small")]
        [InlineData("3", "3", "470px", "45px", "Medium")]
        [InlineData("9", "3", "470px", "45px", "Medium")]
        public void ResizeLaysOutEachSizeAndClampsTheRange(string size, string expected, string width, string height, string font)
        {
            // Sizes outside 1 to 3 go to the nearest end: 0 lays out as size 1 and 9 as size 3.
            HostPage page = Site.Open("TestPage.aspx?size=" + size);

            Assert.Equal(expected, page.State("ControlSize"));
            Assert.Matches("id=\"NavX_NavControlPanel\"[^>]*width: ?" + width + "; ?height: ?" + height, page.Html);
            Assert.Contains("text-align: center;Font-Size:" + font + ";", page.Html);
        }

        [Fact]
        public void ResizeAfterLoadLaysTheControlOutAgain()
        {
            HostPage page = Site.Open("TestPage.aspx?size=1");

            // The posted view state still holds size 1, so the new size must move the last button
            // to 426px and widen the panel.
            page.PostBack("TestPage.aspx?resize=3");

            Assert.Equal("3", page.State("ControlSize"));
            Assert.Matches("id=\"NavX_DivLastRecordButton\" style=\"[^\"]*left: ?426px", page.Html);
            Assert.Matches("id=\"NavX_NavControlPanel\"[^>]*width: ?470px; ?height: ?45px", page.Html);
        }

        [Fact]
        public void ColoursAreSetAndResetToTheDefaults()
        {
            HostPage page = Site.Open("TestPage.aspx?panel=Red&text=Green&display=Yellow");

            Assert.Matches("id=\"NavX_NavControlPanel\"[^>]*background-color:Red;", page.Html);
            // The display box's style gives its background colour before its text colour.
            Assert.Matches("style=\"background-color:Yellow;[^\"]*color:Green;", page.Html);

            // A fresh GET with the same colours plus reset=1 must show the default Blue panel,
            // #E1FFE1 box and Black text.
            page = Site.Open("TestPage.aspx?panel=Red&text=Green&display=Yellow&reset=1");

            Assert.Matches("id=\"NavX_NavControlPanel\"[^>]*background-color:Blue;", page.Html);
            Assert.Matches("style=\"background-color:#E1FFE1;[^\"]*color:Black;", page.Html);
        }

        [Theory]
        [InlineData("50", "5", "100", "10")]
        [InlineData("5000", "200", "2000", "120")]
        public void ScrollSettingsAreClampedAndSurviveAPostback(string delay, string speed, string expectedDelay, string expectedSpeed)
        {
            // Delay 50 rises to 100 and 5000 falls to 2000; speed 5 rises to 10 and 200 falls to
            // 120.
            HostPage page = Site.Open("TestPage.aspx?delay=" + delay + "&speed=" + speed + "&primary=true&secondary=true");

            // A postback with no query must bring every setting back from the page's own posted
            // state.
            page.PostBack("TestPage.aspx");

            Assert.Equal(expectedDelay, page.State("ScrollDelay"));
            Assert.Equal(expectedSpeed, page.State("ScrollSpeed"));
            Assert.Equal("True", page.State("PrimaryDelay"));
            Assert.Equal("True", page.State("SecondaryDelay"));
        }

        [Fact]
        public void ErrorMessageReachesTheUserInAnAsyncPostback()
        {
            HostPage page = Site.Open("TestPage.aspx?n=10");

            // The click posts to a URL with total=0, so the refusal happens inside a partial
            // postback and its alert must arrive in the delta. JavaScriptStringEncode with true
            // supplies the quotes around the text.
            string delta = page.AsyncClick("NextRecordButton", "TestPage.aspx?n=10&total=0");

            Assert.Contains("alert(\"Total number of records must be greater than 0 and less than or equal to 2147483647.\")", delta);
        }

        [Fact]
        public void ErrorMessageGoesToTheErrorOutputWhereNoPageHandlesARequest()
        {
            // The test process runs no HTTP request, so HttpContext.Current is null and ErrMsgX
            // writes to Console.Error even with ShowUser true.
            TextWriter error = Console.Error;
            StringWriter written = new StringWriter();
            Console.SetError(written);
            try
            {
                // The empty message makes ErrMsgX fall back to the exception's message.
                MessageControl.ErrMsgX(new InvalidOperationException("Timer elapsed."), "", true);
            }
            finally
            {
                // Restored in finally so that a throwing call cannot leave the error stream
                // captured for later tests.
                Console.SetError(error);
            }

            // WriteLine ends the text with the platform newline.
            Assert.Equal("Timer elapsed." + Environment.NewLine, written.ToString());
        }
    }
}
