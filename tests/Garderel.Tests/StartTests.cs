/*
 * Runs the game as a child process through UnityPlayer.dll for a set number of frames and checks
 * its combined console output. The persistent data folder, and optionally the streaming assets
 * folder, are passed in environment variables. One run uses the shipped data and must log every
 * boot step. A second run uses a copied data folder with a truncated GamePath.xml and must report
 * the crash without reaching login, yet still exit with code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Garderel.Tests
{
    public class StartTests
    {
        static string Play(int frames, string streamingAssets, string persistent)
        {
            // The frame count is the player's only argument, and the working directory is the test
            // output folder so UnityPlayer.dll is found there.
            var start = new ProcessStartInfo("dotnet", "UnityPlayer.dll " + frames)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["GARDEREL_PERSISTENT_DATA"] = persistent;
            if (streamingAssets != null) start.Environment["GARDEREL_STREAMING_ASSETS"] = streamingAssets;
            using (var p = Process.Start(start))
            {
                // Standard error is drained asynchronously while standard output is read to its
                // end, so a child that fills one pipe cannot block while the other is being read.
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd() + err.Result;
                // The output is read before the wait. A child still running after 60 seconds fails
                // the test, and so does a nonzero exit code, even in the run where boot crashes.
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        // The start command boots the game in the player loop to the Login state, ticks its
        // frames and quits cleanly; with a broken GamePath.xml the failure is reported through
        // CrashCaught.
        [Fact]
        public void GameBootsToLoginAndQuits()
        {
            // One unique temp folder holds both runs' persistent data and the broken data copy,
            // and finally deletes it.
            string dir = Path.Combine(Path.GetTempPath(), "garderel-start-" + Guid.NewGuid().ToString("N"));
            try
            {
                string output = Play(10, null, Path.Combine(dir, "persistent"));
                foreach (var step in new[] { "boot: trig tables", "boot: messages", "boot: config tables", "boot: maps, behaviour trees, global params", "boot: managers", "state Unknown -> Login", "boot: quit" })
                    Assert.Contains(step, output);
                Assert.DoesNotContain("[Exception]", output);
                Assert.DoesNotContain("<E>", output);

                string broken = Path.Combine(dir, "StreamingAssets");
                Directory.CreateDirectory(broken);
                foreach (var f in Directory.GetFiles(Boot.Data(""))) File.Copy(f, Path.Combine(broken, Path.GetFileName(f)));
                // Only GamePath.xml is damaged in the copy; it is cut off inside an attribute so
                // it cannot parse.
                File.WriteAllText(Path.Combine(broken, "GamePath.xml"), "<application><platform current=");
                output = Play(3, broken, Path.Combine(dir, "persistent"));
                Assert.Contains("deviceName :" + Environment.MachineName, output);
                Assert.Contains("--exception reason: ", output);
                Assert.DoesNotContain("boot: login", output);
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
