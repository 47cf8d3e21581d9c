/*
 * Shows a countdown to the end of the current daily, weekly or monthly league in four text fields.
 * RemainderTime picks the next boundary from the server time and stores the gap. For the current
 * period it starts a once-per-second InvokeRepeating of Timer; for history pages it only shows
 * zeros. Timer displays the span and removes one second per tick, and at zero ResetValues cancels
 * the repetition and writes zeros. HiddenValues only blanks the four labels.
 */
using System;
using Sysavan.Domain.Enums;
using TMPro;
using UnityEngine;

public class LeagueTimer : MonoBehaviour
{
    private TimeSpan _timeSpan;
    public TimeContainer timerValues;

    public void RemainderTime(LeagueType leagueType, DateTime serverTime, DateTime endDate, PageIndex pageIndex)
    {

        // Stays default(DateTime), that is DateTime.MinValue, for any league type not matched
        // below.
        DateTime nextDateTime = default;
        switch (leagueType)
        {
            case LeagueType.Daily:
                // Daily ends at the next midnight. For example, 14:30 on the 10th gives 00:00 on
                // the 11th, a 9h30m gap. The days group is hidden because it would always read 0.
                nextDateTime = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, 0, 0, 0);
                nextDateTime = nextDateTime.AddDays(1);
                timerValues.days.transform.parent.gameObject.SetActive(false);
                break;
            case LeagueType.Weekly:
                timerValues.days.transform.parent.gameObject.SetActive(true);
                nextDateTime = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, 0, 0, 0);
                // Midnight plus RemainingDays lands on the start of a Saturday. For example, a
                // Wednesday adds 3 days, and a Saturday adds 7, which points to the next Saturday.
                nextDateTime = nextDateTime.AddDays(RemainingDays(serverTime));
                break;
            case LeagueType.Monthly:
                // The monthly boundary comes from PersianDate.NextPersianMonth, and the days group
                // stays visible.
                nextDateTime = PersianDate.NextPersianMonth(serverTime);
                timerValues.days.transform.parent.gameObject.SetActive(true);
                break;
        }

        // Takes the absolute difference, so a boundary already behind the server time still yields
        // a positive span.
        _timeSpan = serverTime > nextDateTime ? serverTime - nextDateTime : nextDateTime - serverTime;

        // History pages show a finished league, so the fields are set to zero and no countdown
        // starts.
        if (pageIndex == PageIndex.History || pageIndex == PageIndex.TwoHistory || pageIndex == PageIndex.ThreeHistory)
        {
            ResetValues();
            return;
        }

        StartTimer();
    }

    void StartTimer()
    {
        // Cancelling any earlier repetition first keeps repeated RemainderTime calls from running
        // two countdowns at once.
        ResetValues();
        // The call is by method name, so Timer must keep that exact name. The first tick runs at
        // once, then one runs every second.
        InvokeRepeating("Timer", 0, 1f);
    }

    /// <summary>
    /// Counts the days from midnight of the given day to the next Saturday midnight: Sunday gives
    /// 6, and each later weekday gives one less. Saturday gives 7, not 0, so the target is never
    /// today.
    /// </summary>
    int RemainingDays(DateTime dateTime)
    {
        int remainingDays = 0;

        switch (dateTime.DayOfWeek)
        {
            case DayOfWeek.Sunday:
                remainingDays = 6;
                break;
            case DayOfWeek.Monday:
                remainingDays = 5;
                break;

            case DayOfWeek.Tuesday:
                remainingDays = 4;
                break;

            case DayOfWeek.Wednesday:
                remainingDays = 3;
                break;

            case DayOfWeek.Thursday:
                remainingDays = 2;
                break;
            case DayOfWeek.Friday:
                remainingDays = 1;
                break;
            case DayOfWeek.Saturday:
                remainingDays = 7;
                break;

        }

        return remainingDays;
    }

    void Timer()
    {
        if (_timeSpan.TotalSeconds > 0)
        {
            ShowTextTime();
            // The TimeSpan constructor normalises a seconds value of -1, so 1h 0m 0s becomes 0h
            // 59m 59s. Any sub-second part of the span is dropped here.
            _timeSpan = new TimeSpan(_timeSpan.Days, _timeSpan.Hours, _timeSpan.Minutes, _timeSpan.Seconds - 1);
        }
        else
        {
            ResetValues();
        }
    }

    void ResetValues()
    {
        CancelInvoke("Timer");
        // A chained assignment sets all four labels to "0".
        timerValues.seconds.text = timerValues.minutes.text = timerValues.hours.text = timerValues.days.text = 0.ToString();

    }

    void ShowTextTime()
    {
        // Days is the whole-day count with no cap; hours run 0–23, and minutes and seconds run
        // 0–59.
        timerValues.seconds.text = _timeSpan.Seconds.ToString();
        timerValues.minutes.text = _timeSpan.Minutes.ToString();
        timerValues.hours.text = _timeSpan.Hours.ToString();
        timerValues.days.text = _timeSpan.Days.ToString();
    }

    public void HiddenValues()
    {
        timerValues.seconds.text = timerValues.minutes.text = timerValues.hours.text = timerValues.days.text = "";
    }


    /// <summary>
    /// Serializable so the four labels can be assigned in the inspector. The parent of days is
    /// toggled per league type in RemainderTime.
    /// </summary>
    [Serializable]
    public class TimeContainer
    {
        public TextMeshProUGUI seconds;
        public TextMeshProUGUI minutes;
        public TextMeshProUGUI hours;
        public TextMeshProUGUI days;
    }
}
