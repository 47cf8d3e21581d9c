/*
 * Chat message kinds; Text is zero, so it is the default value.
 */
namespace Sysavan.Services.Models.Messaging
{
    public enum MessageType
    {
        Text = 0,
        Sticker = 1
    }
}
