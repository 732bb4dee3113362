using System;
using System.IO;
using Example;

namespace Britero.Tests
{
    /// <summary>The one host of the run: the game's singletons are process-wide.</summary>
    public static class TestHost
    {
        static readonly Lazy<Host> s_host = new Lazy<Host>(() =>
        {
            string data = Path.Combine(Path.GetTempPath(), "britero-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            return new Host(null, data);
        });

        public static Host Instance { get { return s_host.Value; } }
    }
}
