/*
 * A level's id and its capacity value.
 */
namespace Sysavan.WebApi.Models.Levels
{
    public class LevelApiModel
    {
        public int capacity { get; set; }
        public int id { get; set; }
    }
}
