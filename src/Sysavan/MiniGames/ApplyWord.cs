/*
 * Maps Arabic letter variants to Persian forms: Arabic yeh and alef maksura become Farsi yeh,
 * Arabic kaf becomes keheh, and alef with madda or hamza becomes plain alef.
 */
namespace Sysavan.MiniGames
{
    public static class ApplyWord
    {
        public static string ApplyCorrectYeKe(string word)
        {
            return word.Replace('\u064A', '\u06CC').Replace('\u0649', '\u06CC').Replace('\u0643', '\u06A9');
        }

        public static string ApplyCorrectAAlef(string word)
        {
            return word.Replace('\u0622', '\u0627').Replace('\u0623', '\u0627').Replace('\u0625', '\u0627');
        }
    }
}
