/*
 * A support report: id, creation date, description and a reply string.
 */
using System;

namespace Sysavan.Services.Models.Support
{
    public class ReportServiceOutput
    {
        public DateTime createdDate { get;  set; }
        public string description { get; set; }
        public long id { get; set; }
        public string reply { get; set; }
    }
}
