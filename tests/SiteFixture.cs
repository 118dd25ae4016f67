/*
 * Runs the example site as a child bash process for the whole test run, and gives tests HostPage
 * objects that post forms as a browser would. The constructor finds the repository root, starts
 * the script and polls TestPage.aspx until it answers; Dispose stops the script. Every postback
 * rebuilds its form from the hidden fields of the last full page held in Html.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebNavControlX.Tests
{
    // Starts the README's start script (example site plus tests/pages) on a loopback port for
    // the whole run and stops it after.
    public class SiteFixture : IDisposable
    {
        readonly Process Server;
        public readonly HttpClient Client = new HttpClient();

        public SiteFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binary's folder to the first folder holding example/start.sh.
            // The trailing slash is trimmed so that GetDirectoryName drops a whole folder.
            while (!File.Exists(Path.Combine(root, "example", "start.sh"))) { root = Path.GetDirectoryName(root.TrimEnd('/')); }
            string port = Environment.GetEnvironmentVariable("WEBNAVX_TEST_PORT") ?? "18080";
            Client.BaseAddress = new Uri("http://127.0.0.1:" + port + "/");
            Server = Process.Start(new ProcessStartInfo("bash", "example/start.sh " + port + " tests/pages") { WorkingDirectory = root, UseShellExecute = false });
            // Waits through up to 300 one-second tries. A refused connection surfaces from Result
            // as an AggregateException and just means the site is not ready yet. If the script has
            // exited, the wait ends at once.
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    if (Client.GetAsync("TestPage.aspx").Result.IsSuccessStatusCode) { return; }
                }
                catch (AggregateException) { }
                if (Server.HasExited) { break; }
                Thread.Sleep(1000);
            }
            // Stops the script, if it is still running, before reporting that the site never
            // answered.
            Dispose();
            throw new InvalidOperationException("The example site did not start on port " + port + ".");
        }

        public HostPage Open(string url)
        {
            return new HostPage(Client, url);
        }

        public void Dispose()
        {
            if (!Server.HasExited)
            {
                // Sends SIGTERM to the bash process, then waits up to 20 seconds for it to exit.
                Process.Start("kill", "-TERM " + Server.Id).WaitForExit();
                Server.WaitForExit(20000);
            }
        }
    }

    /// <summary>
    /// Binds the name "site" to one SiteFixture shared by every test class in that collection.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    // A host page as a browser holds it: GET first, then postbacks that send back the page's
    // hidden fields and the clicked image button's coordinates.
    public class HostPage
    {
        readonly HttpClient Client;
        string Action;
        public string Html;

        public HostPage(HttpClient client, string url)
        {
            Client = client;
            Action = url;
            Html = client.GetStringAsync(url).Result;
        }

        public void Click(string button, string url = null)
        {
            Html = Post(url, button, false);
        }

        public void PostBack(string url)
        {
            Html = Post(url, null, false);
        }

        public string AsyncClick(string button, string url = null)
        {
            return Post(url, button, true);
        }

        string Post(string url, string button, bool async)
        {
            // Reads every hidden input, such as the view state, from the last HTML. The pattern
            // needs the attributes in type, name, id, value order.
            var form = Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            if (button != null)
            {
                // A button name without its navigator's ID is one of NavX's.
                button = button.Contains("$") ? button : "NavX$" + button;
                // ASP.NET treats an image button as clicked when its name.x and name.y fields
                // arrive.
                form[button + ".x"] = "5";
                form[button + ".y"] = "5";
            }
            // A given url changes the target and query, while the hidden fields still come from
            // the current page.
            var request = new HttpRequestMessage(HttpMethod.Post, url ?? Action);
            if (async)
            {
                // These fields and the header ask for a partial-rendering response. The
                // ScriptManager value names the update panel and the button that triggered it.
                form["NavX$ScriptManagerX"] = "NavX$UpdatePanelX|" + button;
                form["__ASYNCPOST"] = "true";
                request.Headers.Add("X-MicrosoftAjax", "Delta=true");
            }
            request.Content = new FormUrlEncodedContent(form);
            HttpResponseMessage response = Client.SendAsync(request).Result;
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }

        public string TextBox
        {
            // Takes the first value followed by maxlength, so on a page with two navigators it
            // reads the first display.
            get { return Regex.Match(Html, "value=\"([^\"]*)\" maxlength").Groups[1].Value; }
        }

        public string State(string key)
        {
            // The key is used as a regex pattern. The first key=value; match wins, and an absent
            // key gives an empty string.
            return Regex.Match(Html, key + "=([^;]*);").Groups[1].Value;
        }

        public string[] Alerts
        {
            // Only double-quoted arguments are picked up, and their escapes are left as written.
            get { return Regex.Matches(Html, "alert\\(\"([^\"]*)\"\\)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray(); }
        }
    }
}
