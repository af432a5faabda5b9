/*
 * Checks that FunctionLogger and MobileLogger write to the console and to the newest log file.
 * Console output is captured by swapping Console.Out. Nested FunctionLogger scopes are checked for
 * their + and − lines, their indentation and their five-digit time field. The log file is then
 * polled until the same lines appear.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MELNERIO.Mobile.Business;
using Xunit;

namespace MELNERIOMobileBusiness.Tests
{
    [Collection("Magma")]
    public class LoggerTests
    {
        /// <summary>
        /// The fixture is only requested so that the class joins the Magma collection's shared
        /// setup.
        /// </summary>
        public LoggerTests(Server server) { }

        [Fact]
        public void A10_LinesGoToConsoleAndFileWithFunctionTimings()
        {
            // A unique marker picks out this run's lines from anything else in the log.
            string marker = "marker-" + Guid.NewGuid().ToString("N");
            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            try
            {
                using (new FunctionLogger("Outer " + marker))
                {
                    using (new FunctionLogger("Inner " + marker))
                        Thread.Sleep(60);
                    MobileLogger.LogError(marker);
                }
            }
            finally
            {
                Console.SetOut(previous);
            }

            string text = console.ToString();
            Assert.Contains("*** ERROR ***" + marker, text);
            Assert.Matches(@"\+ Outer " + marker, text);
            Assert.Matches(@"\|   \+ Inner " + marker, text);                 // nested one level
            var inner = Regex.Match(text, @"(\d{5}) \|   - Inner " + marker);
            var outer = Regex.Match(text, @"(\d{5}) - Outer " + marker);
            Assert.InRange(int.Parse(inner.Groups[1].Value), 55, 10000);
            // The outer scope encloses the inner one, so its time can be no smaller.
            Assert.InRange(int.Parse(outer.Groups[1].Value), int.Parse(inner.Groups[1].Value), 10000);

            // The pump writes the same lines into the newest log file of $HOME.
            string file = MobileLogger.GetLastLogFiles().Last();
            string content = "";
            // Polls up to 100 × 50 ms = 5 s. FileShare.ReadWrite lets the read proceed while the
            // logger still has the file open.
            for (int i = 0; i < 100 && !content.Contains("- Outer " + marker); i++)
            {
                Thread.Sleep(50);
                using (var reader = new StreamReader(new FileStream(file, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite)))
                    content = reader.ReadToEnd();
            }
            Assert.Contains("*** ERROR ***" + marker, content);
            Assert.Contains("- Outer " + marker, content);
        }
    }
}
