namespace Sysavan.Services.Models.Users
{
    public class UsersSearchServiceInput
    {
        /// <summary>
        /// Optional
        /// </summary>
        public string displayName { get; set; }

        /// <summary>
        /// Optional
        /// </summary>
        public int? minLevel { get; set; }

        /// <summary>
        /// Optional
        /// </summary>
        public int? minScore { get; set; }

        /// <summary>
        /// Optional
        /// </summary>
        public int? maxLevel { get; set; }

        /// <summary>
        /// Optional
        /// </summary>
        public int? maxScore { get; set; }
        
        /// <summary>
        /// Nullable like the other filters, so null leaves it unset.
        /// </summary>
        public long? userId { get; set; }
    }
}
