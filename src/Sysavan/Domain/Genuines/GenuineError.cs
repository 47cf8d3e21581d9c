/*
 * Four reasons a genuineness check can fail, numbered 0 to 3.
 */
namespace Sysavan.Domain.Genuines
{
    public enum GenuineError
    {
        RunOnEmulator,
        InvalidSignature,
        RunByCloner,
        NoValidLockFile
    }
}
