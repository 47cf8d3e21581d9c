/*
 * Holds one report's identifier, creation time, description and reply, and unset strings stay
 * null.
 */
using System;

namespace Sysavan.WebApi.Models.Support
{
    public class ReportApiOutput
    {
        public DateTime createdDate { get; set; }
        public string description { get; set; }
        public long id { get; set; }
        public string reply { get; set; }
    }
}
