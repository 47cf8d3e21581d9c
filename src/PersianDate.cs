/*
 * Gives midnight on the 1st of the next Persian month; month 12 rolls over to month 1 of the next
 * year.
 */
using System;
using System.Globalization;

public static class PersianDate
{
    public static DateTime NextPersianMonth(DateTime dateTime)
    {
        var calendar = new PersianCalendar();
        var next = calendar.AddMonths(dateTime, 1);
        return calendar.ToDateTime(calendar.GetYear(next), calendar.GetMonth(next), 1, 0, 0, 0, 0);
    }
}
