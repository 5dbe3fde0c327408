using System;
using System.IO;
using Xunit;

namespace MyLibrary.Tests
{
    public class MyClassTests
    {
        [Fact]
        public void ConstructingAgainstTheRefusingKeyServerLogsTheRefusal()
        {
            string home = Path.Combine(Path.GetTempPath(), "mylib-" + Guid.NewGuid().ToString("N"));
            string oldLocal = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                new MyClass();
                string log = File.ReadAllText(Path.Combine(home, "TrackOffSupport", "ErrorLog.txt"));
                Assert.Contains("KeyCheck", log);
                Assert.Contains("The key server is not available.", log);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldLocal);
                if (Directory.Exists(home)) Directory.Delete(home, true);
            }
        }
    }
}
