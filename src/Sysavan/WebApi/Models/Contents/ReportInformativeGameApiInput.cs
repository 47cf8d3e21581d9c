/*
 * Report input: an int id and a description text.
 */
namespace Sysavan.WebApi.Models.Contents
{
    public class ReportInformativeGameApiInput 
    {
        public int id { get; set; }
        public string description { get; set; }
    }
}
