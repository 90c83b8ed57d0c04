// Stand-in for Unity.TinyProfiling: sections open and close, and nothing is recorded.
using System;

namespace Unity.TinyProfiling
{
    public static class TinyProfiler
    {
        public static IDisposable Section(string name, string details) => new EmptySection();

        class EmptySection : IDisposable
        {
            public void Dispose() { }
        }
    }
}
