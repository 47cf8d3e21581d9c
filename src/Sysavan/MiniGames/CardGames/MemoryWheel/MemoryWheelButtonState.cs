/*
 * Five display states a memory wheel button can take.
 */
namespace Sysavan.MiniGames.CardGames.MemoryWheel
{
  public enum MemoryWheelButtonState
  {
    Deactive,
    Active,
    Correct,
    Wrong,
    Missing
  }
}
