/*
 * Holds both identifiers of a created group: the numeric id and the string uniqueId.
 */
namespace Sysavan.Services.Models.Groups
{
    public class CreateGroupServiceOutput
    {
        public long id { get; set; }
        public string uniqueId { get; set; }
    }
}
