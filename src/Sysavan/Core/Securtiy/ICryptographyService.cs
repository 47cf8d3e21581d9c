/*
 * Password-based string encryption; Encrypt output is what Decrypt takes.
 */
namespace Sysavan.Core.Securtiy
{
    public interface ICryptographyService
    {
        string Decrypt(string cipher, string password);
        string Encrypt(string plain, string password);
    }
}
