using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AlvoNia.Tests
{
    /// <summary>
    /// The app started by the phone's stand-in (stubs/Launcher), each run in its own process on its own data folder,
    /// as the app's start-up state is process-wide; the launcher prints the screen it reaches.
    /// </summary>
    public class LauncherStartTests
    {
        static string Folder(int bootState = -1, string userId = "")
        {
            var data = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Guid.NewGuid().ToString("N"));
            if (bootState >= 0)
            {
                // The app's preferences (shared_prefs/UserDefaults.xml on the phone) with the boot state it last stored.
                Directory.CreateDirectory(Path.Combine(data, "shared_prefs"));
                File.WriteAllText(Path.Combine(data, "shared_prefs", "UserDefaults.xml"),
                    $"<map><int name=\"ZenroZoBootState\" value=\"{bootState}\" /><int name=\"ZenroZoUserState\" value=\"3\" /><string name=\"userId\">{userId}</string></map>");
            }
            return data;
        }

        static string Launch(string data, params string[] args)
        {
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Launcher.dll"), "--data", data })
                start.ArgumentList.Add(arg);
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            using (var phone = Process.Start(start))
            {
                phone.StandardInput.Close();
                var output = phone.StandardOutput.ReadToEndAsync();
                Assert.True(phone.WaitForExit(120000));
                return output.Result;
            }
        }

        [Fact]
        public void ActivationLinkFillsTheCode()
        {
            var screen = Launch(Folder(4), "zenrozo://activate?code=4711&id=u1");
            Assert.Contains("===== ActivationCodePage", screen);
            Assert.Contains("\"4711\"", screen);
        }

        [Fact]
        public void RestartAtCodeEntryKeepsTheSignedUpUser()
        {
            var data = Folder(4, "u1");
            Assert.Contains("===== ActivationCodePage", Launch(data));
            Assert.Contains("<string name=\"userId\">u1</string>", File.ReadAllText(Path.Combine(data, "shared_prefs", "UserDefaults.xml")));
        }
    }
}
