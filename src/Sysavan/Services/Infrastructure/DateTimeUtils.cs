/*
 * Turns the gap between two times into a Persian "ago" phrase, using the largest unit under its
 * threshold. Months are 30-day blocks and years 365-day blocks: 45 days gives one month, 400 days
 * one year.
 */
using System;

namespace Sysavan.Services.Infrastructure
{
    public static class DateTimeUtils
    {
        public static string ToPersianElapsedTimeString(this DateTime sinceWhen, DateTime now)
        {
            var elapsed = now - sinceWhen;
            // A gap under one minute, including a negative one, gives the just-now phrase.
            if (elapsed.TotalMinutes < 1)
                return "لحظاتی پیش";
            if (elapsed.TotalHours < 1)
                return $"{(int) elapsed.TotalMinutes} دقیقه پیش";
            if (elapsed.TotalDays < 1)
                return $"{(int) elapsed.TotalHours} ساعت پیش";
            if (elapsed.TotalDays < 30)
                return $"{(int) elapsed.TotalDays} روز پیش";
            if (elapsed.TotalDays < 365)
                return $"{(int) (elapsed.TotalDays / 30)} ماه پیش";
            return $"{(int) (elapsed.TotalDays / 365)} سال پیش";
        }
    }
}
