/*
 * Account creation input: an encrypted device id and a tutorial support flag.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.Account
{
    public class CreateApiInput 
    {
        public string encryptedDeviceId { get; set; }
        public bool supportTutorial { get; set; }
    }
}
