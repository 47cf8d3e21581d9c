/*
 * A news item: id, title, description, image URL and the date it was last modified.
 */
using System;

namespace Sysavan.Services.Models.News
{
    public class NewsServiceOutput
    {
        public string description { get; set; }
        public int id { get; set; }
        public string imageUrl { get; set; }
        public DateTime modifiedDate { get; set; }
        public string title { get; set; }
    }
}
