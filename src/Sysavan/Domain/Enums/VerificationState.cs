/*
 * Three verification outcomes; the default value 0 is Pending.
 */
using Sysavan.Core.Attributes;

namespace Sysavan.Domain.Enums
{
    public enum VerificationState
    {
        Pending,
        Accepted,
        Rejected
    }
}
