/*
 * Holds a device identifier and an array of GameModifiedDate entries.
 */
namespace Sysavan.WebApi.Models.Startup
{
    public class GameDataApiInput
    {
        public string deviceId { get; set; }
        public GameModifiedDate[] gameModifiedDates { get; set; }
    }
}
