/*
 * One news item: id, title, description, image URL and last modified date.
 */
using System;

namespace Sysavan.WebApi.Models.News
{
    public class NewsApiOutput
    {
        public string description { get; set; }
        public int id { get; set; }
        public string imageUrl { get; set; }
        public DateTime modifiedDate { get; set; }
        public string title { get; set; }
    }
}
