// Stand-in for Unity's profiler recorders (Unity.Profiling). Plain: no profiler runs here, so every recorder is not Valid and reads 0.
using System;

namespace Unity.Profiling
{
    public readonly struct ProfilerCategory
    {
        private readonly string m_Name;
        public ProfilerCategory(string categoryName) { m_Name = categoryName; }
        public string Name => m_Name ?? "";

        public static ProfilerCategory Render => new ProfilerCategory("Render");
        public static ProfilerCategory Scripts => new ProfilerCategory("Scripts");
        public static ProfilerCategory Memory => new ProfilerCategory("Memory");
        public static ProfilerCategory Internal => new ProfilerCategory("Internal");
        public override string ToString() => Name;
    }

    [Flags]
    public enum ProfilerRecorderOptions
    {
        None = 0,
        StartImmediately = 1 << 0,
        KeepAliveDuringDomainReload = 1 << 1,
        CollectOnlyOnCurrentThread = 1 << 2,
        WrapAroundWhenCapacityReached = 1 << 3,
        SumAllSamplesInFrame = 1 << 4,
        Default = StartImmediately | WrapAroundWhenCapacityReached | SumAllSamplesInFrame,
    }

    public struct ProfilerRecorder : IDisposable
    {
        private bool m_Running;

        public static ProfilerRecorder StartNew(ProfilerCategory category, string statName, int capacity = 1, ProfilerRecorderOptions options = ProfilerRecorderOptions.Default)
            => new ProfilerRecorder { m_Running = false };

        public bool Valid => false;
        public bool IsRunning => m_Running;
        public long LastValue => 0;
        public double LastValueAsDouble => 0.0;
        public long CurrentValue => 0;
        public int Count => 0;
        public int Capacity => 0;
        public void Start() { }
        public void Stop() { }
        public void Reset() { }
        public void Dispose() { m_Running = false; }
    }
}
