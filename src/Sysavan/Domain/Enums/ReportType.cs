/*
 * Five report categories numbered 0 to 4; the default value is Content.
 */
using Sysavan.Core.Attributes;

namespace Sysavan.Domain.Enums
{
    public enum ReportType
    {
        Content,
        Bug,
        SuggestNewFeature,
        Criticism,
        Payment
    }
}
