/*
 * Carries a user's coins, experience, level and score as plain integers.
 */
namespace Sysavan.Presentation.WebSocket.Models
{
	public class UserDetailsModel
	{
		public int coins { get; set; }
		public int experience { get; set; }
		public int level { get; set; }
		public int score { get; set; }
	}
}
