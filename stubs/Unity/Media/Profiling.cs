// Stand-in for Unity's profiler recorders (Unity.Profiling). Plain: no profiler runs here, so every recorder is not Valid and reads 0.
using System;

namespace Unity.Profiling
{
    public readonly struct ProfilerCategory
    {
        private readonly string m_Name;
        public ProfilerCategory(string categoryName) { m_Name = categoryName; }
        public string Name => m_Name ?? "";

        public static ProfilerCategory Memory => new ProfilerCategory("Memory");
        public override string ToString() => Name;
    }

    [Flags]
    public enum ProfilerRecorderOptions
    {
        None = 0,
        StartImmediately = 1 << 0,
        WrapAroundWhenCapacityReached = 1 << 3,
        SumAllSamplesInFrame = 1 << 4,
        Default = StartImmediately | WrapAroundWhenCapacityReached | SumAllSamplesInFrame,
    }

    public struct ProfilerRecorder : IDisposable
    {
        public static ProfilerRecorder StartNew(ProfilerCategory category, string statName, int capacity = 1, ProfilerRecorderOptions options = ProfilerRecorderOptions.Default)
            => new ProfilerRecorder();

        /// <summary>
        /// Always invalid and reading 0 here, whereas a Unity recorder started for an existing stat
        /// is valid and reports real samples.
        /// </summary>
        public bool Valid => false;
        public long LastValue => 0;
        public void Dispose() { }
    }
}
