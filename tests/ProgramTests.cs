/*
 * Runs three console programs end to end and checks their standard output line by line. Each test
 * gives RunUntil a program name and the line that ends its output; RunUntil starts the program,
 * collects lines up to that one, sends Enter and requires exit code 0. Outputs builds the 640
 * lines expected from one kind of worker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Programs.Tests
{
    // One class, so xunit runs these one after another, each program in a process of its own.
    public class ProgramTests
    {
        // Starts the built program as a user would, reads its output up to lastLine, presses Enter
        // and checks that it quits with exit code 0; a program that never gets there fails within a minute.
        static async Task<List<string>> RunUntil(string name, string lastLine)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, name + ".dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using var process = Process.Start(start)!;
            using var timeout = new CancellationTokenSource(TimeSpan.FromMinutes(1));
            var lines = new List<string>();
            try
            {
                // The Count check keeps lines[^1] from throwing on the first pass; reading stops
                // at the first match, so anything printed after lastLine is never read.
                while (lines.Count == 0 || lines[^1] != lastLine)
                {
                    // Every read shares the one-minute token, so a silent program throws
                    // OperationCanceledException here and the finally block kills it.
                    var line = await process.StandardOutput.ReadLineAsync().WaitAsync(timeout.Token);
                    Assert.True(line != null, name + " ended its output before: " + lastLine);
                    lines.Add(line!);
                }
                process.StandardInput.WriteLine();
                await process.WaitForExitAsync(timeout.Token);
            }
            finally
            {
                if (!process.HasExited)
                {
                    // Passing true kills the whole process tree, not just the dotnet host.
                    process.Kill(true);
                }
            }
            Assert.Equal(0, process.ExitCode);
            return lines;
        }

        /// <summary>
        /// For kind "Task", i=3 and j=7 this gives "Task : Task3, outputing 7"; 64 times 10 makes
        /// 640 lines.
        /// </summary>
        static IEnumerable<string> Outputs(string kind) =>
            from i in Enumerable.Range(0, 64)
            from j in Enumerable.Range(0, 10)
            select string.Format("{0} : {0}{1}, outputing {2}", kind, i, j);

        [Fact]
        public async Task HandlingExceptionsUsingTryCatch_PromptsAtOnceThenTaskPrintsDone()
        {
            var lines = await RunUntil("HandlingExceptionsUsingTryCatch", "Done");

            Assert.Equal(new[] { "All done, press Enter to Quit", "Done" }, lines);
        }

        [Fact]
        public async Task ThreadsVersusTasks_AllThreadLinesThenAllTaskLinesThenTimes()
        {
            var lines = await RunUntil("ThreadsVersusTasks", "All done, press Enter to Quit");

            // The count is 640 thread lines, 640 task lines, then two timing lines and the closing
            // prompt.
            Assert.Equal(640 + 640 + 3, lines.Count);
            // Sorting both sides ignores order within a block, but every thread line must still
            // come before any task line.
            Assert.Equal(Outputs("Thread").OrderBy(x => x), lines.Take(640).OrderBy(x => x));
            Assert.Equal(Outputs("Task").OrderBy(x => x), lines.Skip(640).Take(640).OrderBy(x => x));
            Assert.Matches(@"^Thread Time waited : \d+ms$", lines[1280]);
            Assert.Matches(@"^Task Time waited : \d+ms$", lines[1281]);
        }

        [Fact]
        public async Task UsingContinuationsAsPipelines_ProducesThenSquaresInOrder()
        {
            var lines = await RunUntil("UsingContinuationsAsPipelines", "Parent Continuation Task produced Square of 81");

            var expected = Enumerable.Range(0, 10)
                .Select(i => string.Format("Parent Task produced {0}, which will be squared by continuation", i))
                .Concat(Enumerable.Range(0, 10).Select(i => string.Format("Parent Continuation Task produced Square of {0}", i * i)));
            Assert.Equal(expected, lines);
        }
    }
}
