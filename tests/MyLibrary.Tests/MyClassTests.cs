using System.IO;
using Tests.Shared;
using Xunit;

namespace MyLibrary.Tests
{
    public class MyClassTests
    {
        [Fact]
        public void ConstructingAgainstTheRefusingKeyServerLogsTheRefusal()
        {
            using (var env = new TestEnvironment())
            {
                new MyClass();
                string log = File.ReadAllText(Path.Combine(env.LocalAppData, "TrackOffSupport", "ErrorLog.txt"));
                Assert.Contains("KeyCheck", log);
                Assert.Contains("The key server is not available.", log);
            }
        }
    }
}
