/*
 * Starts the app's launcher as a child process and drives its text screen by writing commands to
 * stdin and reading stdout up to the next prompt. Each `Phone` gets its own HOME, so separate
 * phones start as separate devices, and passing one phone's `Home` to a new `Phone` restarts the
 * same device. `Find` turns a visible label into the number the screen prints beside it, and
 * `Tap`, `Type` and `Menu` send commands built from that number. `Server` starts the stub server
 * at most once per process, and every `Phone` calls it before launching the app. `All` collects
 * every screen read and every stderr line, in the order they arrived.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace TellaNia.App.Phone.Tests
{
    /// <summary>
    /// The app as README starts it (stubs/Launcher), driven on its text screen through stdin and stdout,
    /// with a HOME of its own so each phone is a fresh device.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        /// <summary>
        /// Found by walking up from the test binaries' directory until a folder holding the
        /// solution file is reached.
        /// </summary>
        public static readonly string Root = FindRoot();
        /// <summary>
        /// Chosen from the test binaries' path, so the launcher started is the build of the same
        /// configuration as the tests.
        /// </summary>
        static readonly string Config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
        public static string QrCode => Path.Combine(Root, "stubs", "Server", "qr-config.png");

        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        public string Home { get; }
        public string Screen { get; private set; } = "";

        /// <summary>
        /// The server is started first so the app can reach it from its first screen. Entries in
        /// `env` are set after HOME and can override it. The constructor returns only after the
        /// first prompt has been read into `Screen`.
        /// </summary>
        public Phone(string home = null, params (string Name, string Value)[] env)
        {
            Server.Start();
            Home = home ?? Directory.CreateTempSubdirectory("phone").FullName;
            var info = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs", "Launcher", "bin", Config, "net10.0", "Launcher.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Root
            };
            info.Environment["HOME"] = Home;
            foreach (var (name, value) in env)
                info.Environment[name] = value;
            process = Process.Start(info);
            // Stderr arrives on another thread through this event, so `output` is locked here and
            // in every other place that touches it. Stdout is not read this way, because `Read`
            // consumes it synchronously.
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            Screen = Read();
        }

        /// <summary>A fresh device provisioned with a QR image of the seed data and unlocked with the user's PIN.</summary>
        public static Phone SignedIn(string qrCode = "qr-config.png", string pin = "123456", params (string Name, string Value)[] env)
        {
            var phone = new Phone(null, env);
            phone.Tap("[button QR-Code]", Path.Combine(Root, "stubs", "Server", qrCode));
            phone.Type("entry", pin);
            phone.Tap("Entsperren");
            Assert.Contains("Hallo", phone.Screen);
            return phone;
        }

        /// <summary>Sends a command and the lines that its prompts will ask for, and returns the next screen.</summary>
        public string Do(string command, params string[] answers)
        {
            // The answers are written in the same batch, right after the command, so that the
            // app's prompts read them in order. Flushing is needed because otherwise `Read` could
            // wait on a prompt the app never received.
            process.StandardInput.WriteLine(command);
            foreach (var answer in answers)
                process.StandardInput.WriteLine(answer);
            process.StandardInput.Flush();
            return Screen = Read();
        }

        /// <summary>The number the screen gives the first element whose line holds the text.</summary>
        public int Find(string text)
        {
            // Each line may hold several `N: label` items separated by whitespace. The lazy label
            // stops before the next ` N: ` or at the end of the line. For `3: [button QR-Code]  4:
            // Hilfe`, `Find("QR")` returns 3. The first item, in screen order, whose label
            // contains the text wins.
            foreach (var line in Screen.Split('\n'))
                foreach (Match m in Regex.Matches(line, @"(?<=^|\s)(\d+): (.*?)(?=\s+\d+: |$)"))
                    if (m.Groups[2].Value.Contains(text))
                        return int.Parse(m.Groups[1].Value);
            throw new Xunit.Sdk.XunitException($"'{text}' is not on the screen:\n{Screen}");
        }

        public string Tap(string text, params string[] answers) => Do($"tap {Find(text)}", answers);

        /// <summary>
        /// The menu is opened first, so that `Find` numbers the menu entries rather than the page
        /// behind it.
        /// </summary>
        public string Menu(string text)
        {
            Do("menu");
            return Do($"menu {Find(text)}");
        }

        public string Type(string text, string value) => Do($"type {Find(text)} {value}");

        public string All { get { lock (output) return output.ToString(); } }

        /// <summary>
        /// Reads one character at a time until a line that is exactly `&gt; ` so far, which is the
        /// prompt. It also stops at the end of the stream or once 60 seconds have passed between
        /// characters. For example, `...\n&gt; ` stops, but `a&gt; ` does not, because the
        /// character before `&gt;` is not a newline.
        /// </summary>
        string Read()
        {
            var screen = new StringBuilder();
            var reader = process.StandardOutput;
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < deadline)
            {
                int c = reader.Read();
                if (c < 0)
                    break;
                screen.Append((char)c);
                if (screen.Length >= 2 && screen[screen.Length - 1] == ' ' && screen[screen.Length - 2] == '>'
                    && (screen.Length == 2 || screen[screen.Length - 3] == '\n'))
                    break;
            }
            lock (output) output.Append(screen);
            return screen.ToString();
        }

        /// <summary>
        /// Asks the app to quit. If it has not exited after 10 seconds, the whole process tree is
        /// killed. Any exception, for example from a pipe the app has already closed, is swallowed,
        /// so disposing never fails a test.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.StandardInput.WriteLine("quit");
                    if (!process.WaitForExit(10000))
                        process.Kill(true);
                }
            }
            catch (Exception)
            {
            }
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "TellaNia.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }

    /// <summary>
    /// The server replacement (stubs/Server) on this machine, started once for the whole run.
    /// </summary>
    public static class Server
    {
        /// <summary>
        /// Fixed address that the phones' provisioning data and the tests' direct HTTP calls both
        /// point at.
        /// </summary>
        public const string Url = "http://127.0.0.1:5080/";
        static Process process;
        static readonly object gate = new object();

        /// <summary>
        /// Serialized by `gate`. Nothing is started if this class already started a process, or if
        /// something already answers at `Url`.
        /// </summary>
        public static void Start()
        {
            lock (gate)
            {
                if (process != null || Answers())
                    return;
                var config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
                var info = new ProcessStartInfo("dotnet", $"{Path.Combine(Phone.Root, "stubs", "Server", "bin", config, "net10.0", "Server.dll")} --urls {Url.TrimEnd('/')}")
                {
                    WorkingDirectory = Path.Combine(Phone.Root, "stubs", "Server"),
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                process = Process.Start(info);
                // Empty handlers still drain the redirected pipes, so the server never blocks on a
                // full output buffer.
                process.OutputDataReceived += (s, e) => { };
                process.ErrorDataReceived += (s, e) => { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // The server outlives single tests and is killed with its tree only when the test
                // process exits.
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { process.Kill(true); } catch (Exception) { } };
                // Polls at most 100 times, 200 ms apart, plus each probe's own 2-second timeout,
                // then returns whether or not the server answered.
                for (int i = 0; i < 100 && !Answers(); i++)
                    Thread.Sleep(200);
            }
        }

        /// <summary>
        /// True only for a success status from the version endpoint. Timeouts, refused connections
        /// and every other exception give false.
        /// </summary>
        static bool Answers()
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
                return client.GetAsync(Url + "app/2.0/version").Result.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
