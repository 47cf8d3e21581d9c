/*
 * The created group's numeric id and its unique id string.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class CreateGroupApiOutput
    {
        public long id { get; set; }
        public string uniqueId { get; set; }
    }
}
