/*
 * Holds a group's editable settings. The minimum join level defaults to 1, and province is
 * nullable so it can be left unset.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Presentation.WebSocket.Models
{
	public class GroupEditModel
	{
		public int badge { get; set; }
		public string description { get; set; }
		public GroupJoiningState joiningState { get; set; }
		public int minLevelToJoin { get; set; } = 1;
		public int minScoreToJoin { get; set; }
		public Province? province { get; set; }
		public string title { get; set; }
	}
}
