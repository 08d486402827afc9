/*
 * Runs the built launcher assembly through dotnet as a child process in a fresh temporary folder
 * and checks its exit code and printed text. GameFolder fills the folder, Launch runs the launcher
 * and waits for it, and each test deletes the folder afterwards. The first theory also starts the
 * folder's explorer.exe first and kills it in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace wwp_vista_win7_compatibility_fix_v1_4.Tests
{
    public class LauncherTests
    {
        // A fresh game folder holding copies of the stand-ins in stubs/, run bits included.
        static string GameFolder()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            // The four parent steps climb from the build output folder to the stubs directory.
            foreach (string stub in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "../../../../stubs")))
                File.Copy(stub, Path.Combine(dir, Path.GetFileName(stub)));
            return dir;
        }

        // Runs the built launcher in dir with its standard input closed, so that ReadLine returns.
        static (int code, string output) Launch(string dir)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "wwp_vista_win7_compatibility_fix_v1_4.dll"))
            {
                WorkingDirectory = dir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using Process launcher = Process.Start(info);
            // Closing input first gives the launcher end-of-input at once. Reading all output
            // before WaitForExit keeps a full pipe from stalling the child.
            launcher.StandardInput.Close();
            string output = launcher.StandardOutput.ReadToEnd();
            launcher.WaitForExit();
            return (launcher.ExitCode, output);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SuspendsTheShellWhileTheGameRunsThenResumesIt(bool gameStarts)
        {
            string dir = GameFolder();
            // Keeping only the owner's read bit removes execute permission, so the game cannot
            // start.
            if (!gameStarts)
                File.SetUnixFileMode(Path.Combine(dir, "wwp_game.exe"), UnixFileMode.UserRead);
            using Process shell = Process.Start(Path.Combine(dir, "explorer.exe"));
            try
            {
                var (code, output) = Launch(dir);
                Assert.Equal(gameStarts, code == 0);
                Assert.Equal(gameStarts, output.Contains("explorer.exe state: T"));
                Assert.Equal(gameStarts, output.Contains("Procedure completed!"));
                // The third space-separated field of /proc/<pid>/stat is the process state, and T
                // means stopped. The shell must be running again in both cases.
                Assert.NotEqual("T", File.ReadAllText($"/proc/{shell.Id}/stat").Split(' ')[2]);
                Assert.False(File.Exists(Path.Combine(dir, "pssuspend.exe")));
            }
            finally
            {
                shell.Kill();
                Directory.Delete(dir, true);
            }
        }

        [Theory]
        [InlineData("wwp_game.exe")]
        [InlineData("suspend.dll")]
        public void MissingFileExitsWithError(string missing)
        {
            string dir = GameFolder();
            File.Delete(Path.Combine(dir, missing));
            var (code, output) = Launch(dir);
            Assert.Equal(1, code);
            Assert.Contains($"The file {missing} could not be found", output);
            // No state line means the launcher stopped before it touched the shell.
            Assert.DoesNotContain("explorer.exe state", output);
            Directory.Delete(dir, true);
        }
    }
}
