/*
 * Describes the player behind a friendly match request, with all avatar part ids held in one
 * string.
 */
namespace Sysavan.Presentation.WebSocket.Models
{
	public class RequestFriendlyMatchModel
	{
		public string avatarPartIds { get; set; }
		public string displayName { get; set; }
		public long id { get; set; }
		public int level { get; set; }
		public int score { get; set; }
	}
}
