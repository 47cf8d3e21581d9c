namespace Sysavan.Core.Applications
{
    // The game runs here on a desktop .NET host, not on Android: there is no Android emulator to detect.
    public static class EmulatorDetector
    {
        /// <summary>
        /// Always false here, so emulator-only branches never run.
        /// </summary>
        public static bool IsRunOnEmulator() => false;
    }
}
