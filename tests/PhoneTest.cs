using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelriLia.Tests
{
    /// <summary>Each test: a fresh school server stand-in on 127.0.0.1, a phone with its own home folder, booted.</summary>
    public abstract class PhoneTest : IDisposable
    {
        static readonly string Url;

        /// <summary>The school year's first day as the school server lays the year out: 1 June.</summary>
        protected static readonly DateTime YearStart = new DateTime(DateTime.Today.Month >= 6 ? DateTime.Today.Year : DateTime.Today.Year - 1, 6, 1);
        protected readonly Phone.Phone Phone = new Phone.Phone();
        readonly Microsoft.AspNetCore.Builder.WebApplication server;
        readonly string home = Path.Combine(Path.GetTempPath(), "telrilia-" + Guid.NewGuid().ToString("N"));

        static PhoneTest()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("TELRILIA_SERVER", Url);
            Environment.SetEnvironmentVariable("TELRILIA_PAYMENTS", Url);
        }

        protected PhoneTest()
        {
            server = SchoolServer.Start(Url);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Phone.Boot();
        }

        public void Dispose()
        {
            Phone.Do("screen");
            server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(home, true);
        }

        /// <summary>Runs phone commands, each of which must be done; returns the screen after the last.</summary>
        protected string Do(params string[] commands)
        {
            foreach (var c in commands) Assert.Null(Phone.Do(c));
            return Phone.Screen();
        }

        /// <summary>Stops the school server: the app's requests then fail, as when the server is down.</summary>
        protected void ServerDown() => server.StopAsync().GetAwaiter().GetResult();

        protected string SignIn(string user, string password) =>
            Do("type UserName " + user, "type Pwd " + password, "tap \"Sign In\"");

        /// <summary>Boots the phone again on the same home folder (the app's data stay).</summary>
        protected string Relaunch()
        {
            Phone.Boot();
            return Phone.Screen();
        }
    }
}
