/*
 * Holds a server time and four strings about versions and updates, each null unless set.
 */
using System;

namespace Sysavan.WebApi.Models.Startup
{
    public class StartupDataApiOutput
    {
        public string minVersion { get; set; }
        public DateTime serverTime { get; set; }
        public string targetVersion { get; set; }
        public string updateLink { get; set; }
        public string updateMessage { get; set; }
    }
}
