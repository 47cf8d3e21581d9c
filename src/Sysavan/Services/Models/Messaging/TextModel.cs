/*
 * Text payload that holds a single string.
 */
namespace Sysavan.Services.Models.Messaging
{
    public class TextModel
    {
        public string text { get; set; }
    }
}
