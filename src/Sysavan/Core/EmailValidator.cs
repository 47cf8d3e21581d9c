using System.Text.RegularExpressions;

namespace Sysavan.Core
{
    public static class EmailValidator
    {
        static readonly Regex Pattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool Verifies(string email) => !string.IsNullOrEmpty(email) && Pattern.IsMatch(email);
    }
}
