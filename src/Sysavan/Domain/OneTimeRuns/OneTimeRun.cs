/*
 * Entity of five independent boolean flags, each false until set; no logic here links them.
 */
namespace Sysavan.Domain.OneTimeRuns
{
    public class OneTimeRun: Entity
    {
        public bool hadGameHub { get; set; }
        public bool hadHomePageUI { get; set; }
        public bool hadSentInstallerName { get; set; }
        public bool hadStartupData { get; set; }
        public bool hadStartupUI { get; set; }
    }
}
