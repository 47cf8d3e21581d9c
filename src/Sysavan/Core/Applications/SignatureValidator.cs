namespace Sysavan.Core.Applications
{
    // The APK signing certificate exists only on Android; this host has none to give.
    public static class SignatureValidator
    {
        /// <summary>
        /// null means no signature hash. Callers must handle it.
        /// </summary>
        public static int? GetSignatureHashCode() => null;
    }
}
