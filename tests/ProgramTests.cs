/*
 * Calls the load tester with nothing listening, then runs its entry point against the in-memory
 * stub and parses the printed replies, expecting 2000 from threads 0 to 19, each thread with one
 * device.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using WebLoadTester.Stubs;
using Xunit;

namespace WebLoadTester.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void WorkersPostToTheWebService()
        {
            // With nothing listening on port 80, a failed post ends the worker.
            Assert.Throws<WebException>(() => Program.DoRequest());

            WebService.Start();
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });

            // Lines without tn, such as the empty piece after the last newline, drop out before
            // counting.
            var replies = output.ToString().Split('\n').Select(HttpUtility.ParseQueryString).Where(r => r["tn"] != null).ToList();
            Assert.Equal(2000, replies.Count);
            for (int i = 0; i < 20; i++)
            {
                var mine = replies.Where(r => r["tn"] == "Thread " + i).ToList();
                Assert.Single(mine.Select(r => r["DEVICEID"]).Distinct());
                // PRODUCTS is the stub's count of distinct product ids saved for that device.
                Assert.Contains(mine, r => r["PRODUCTS"] == "100");
            }
        }
    }
}
