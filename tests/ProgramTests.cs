/*
 * Integration tests that rebuild a shared /sysnative tree and a temp Brady folder, run the program
 * under Mono, dismiss its message boxes, then check the exit code and each drvData.ini. Both tests
 * go through Run, which wipes and recreates the same tree, so they share that global state.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace DrvDataCopier.Tests
{
    public class ProgramTests
    {
        const string Repo = "/sysnative/DriverStore/FileRepository/";

        // Lays out /sysnative, runs the exe and presses Enter on each message box until it exits.
        static int Run(bool withSource)
        {
            if (Directory.Exists("/sysnative")) Directory.Delete("/sysnative", true);
            Directory.CreateDirectory(Repo + "other");
            Directory.CreateDirectory(Repo + "a_bradybbp30");
            Directory.CreateDirectory(Repo + "b_bradybbp31");
            File.WriteAllText(Repo + "b_bradybbp31/drvData.ini", "old");
            // The read-only target must still be replaced when a source exists, and left as "old"
            // when none does.
            File.SetAttributes(Repo + "b_bradybbp31/drvData.ini", FileAttributes.ReadOnly);
            string temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(temp + "/Brady");
            if (withSource) File.WriteAllText(temp + "/Brady/drvData.ini", "new");

            var start = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\"") { UseShellExecute = false };
            // MONO_IOMAP lets Mono resolve the program's Windows-style paths on this Unix tree.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Path.GetTempPath reads TMPDIR, so the program finds its source in this fresh folder.
            start.EnvironmentVariables["TMPDIR"] = temp;
            using (var program = Process.Start(start))
            {
                // Polls for up to 60 one-second waits, pressing Return on the titled window after
                // each wait that ends with the program still running.
                for (int i = 0; i < 60 && !program.WaitForExit(1000); i++)
                    Process.Start(new ProcessStartInfo("xdotool", "search --name \"drvData.ini Replacement Utility\" key Return") { UseShellExecute = false }).WaitForExit();
                return program.ExitCode;
            }
        }

        [Fact]
        public void CopiesIntoSystemFolderAndBradyDriverFolders()
        {
            Assert.Equal(0, Run(true));
            foreach (string target in new[] { "/sysnative/", Repo + "a_bradybbp30/", Repo + "b_bradybbp31/" })
                Assert.Equal("new", File.ReadAllText(target + "drvData.ini"));
            // "other" lacks the bradybbp name, so nothing may be copied there.
            Assert.Empty(Directory.GetFiles(Repo + "other"));
        }

        [Fact]
        public void MissingSourceFailsEveryTargetKeepsExistingFilesAndExitsWithOne()
        {
            Assert.Equal(1, Run(false));
            // Only the pre-existing file remains; neither the root nor a_bradybbp30 receives a
            // copy.
            Assert.Equal(new[] { Repo + "b_bradybbp31/drvData.ini" }, Directory.GetFiles("/sysnative", "drvData.ini", SearchOption.AllDirectories));
            Assert.Equal("old", File.ReadAllText(Repo + "b_bradybbp31/drvData.ini"));
        }
    }
}
