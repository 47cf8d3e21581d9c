/*
 * Input model holding one Category value.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.GroupGames
{
    public class StartGameApiInput
    {
        public Category category { get; set; }
    }
}
