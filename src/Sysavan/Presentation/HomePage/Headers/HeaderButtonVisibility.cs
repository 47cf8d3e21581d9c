/*
 * Combinable header button flags; AllExceptHelp equals 15 and also leaves out ChallengeCode.
 */
using System;

namespace Sysavan.Presentation.HomePage.Headers
{
  [Flags]
  public enum HeaderButtonVisibility
  {
    None = 0,
    Coins = 1,
    Energies = 2,
    Vip = 4,
    Back = 8,
    Help = 16,
    ChallengeCode = 32,
    AllExceptHelp = Coins | Energies | Vip | Back,
    AllExceptBack = Coins | Energies | Vip
  }
}
