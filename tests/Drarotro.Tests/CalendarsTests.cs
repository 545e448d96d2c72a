/*
 * Tests of Calendars.ProcessedCalendar: the working-time rules the engine rests on (a 5-day
 * 8-hour week with a lunch break, an exception holiday, a 24-hour calendar, start and finish
 * snapping, working minutes between dates, times before the base date).
 */
using Drarotro.Scheduling;
using Xunit;

public class CalendarsTests
{
    const int Day = 1440;
    static readonly (int, int)[] Off = [];
    static readonly (int, int)[] Office = [(8 * 60, 12 * 60), (13 * 60, 17 * 60)];
    static readonly (int, int)[] AllDay = [(0, Day)];
    static readonly DateTime Monday = new(2024, 3, 4);

    // Minutes from the base date (Monday 00:00) for a day offset and a time of day.
    static int At(int day, int hour, int minute = 0) => day * Day + hour * 60 + minute;

    static Calendars.ProcessedCalendar FiveDay(Dictionary<DateTime, (int, int)[]> exceptions = null) =>
        new(Monday, [Off, Office, Office, Office, Office, Office, Off], exceptions ?? []);

    [Fact]
    public void FiveDayWeekMovesStartsForwardAndFinishesBack()
    {
        var cal = FiveDay();
        Assert.Equal(240, cal.ToWorkingTime(At(0, 12, 30)));            // lunch counts as nothing
        Assert.Equal(480, cal.ToWorkingTime(At(0, 20)));
        // Working time 240 ends the morning: a finish stays at 12:00, a start goes to 13:00.
        Assert.Equal(At(0, 12), cal.ToRealTimeFinish(240));
        Assert.Equal(At(0, 13), cal.ToRealTimeStart(240));
        // Early finish = ToRealTimeFinish(ToWorkingTime(start) + duration): Fri 13:00 + 8h is Mon 12:00.
        Assert.Equal(At(7, 12), cal.ToRealTimeFinish(cal.ToWorkingTime(At(4, 13)) + 480));
        // A start at Friday 17:00 snaps to Monday 08:00, a finish at Saturday back to Friday 17:00.
        Assert.Equal(At(7, 8), cal.ToRealTimeStart(cal.ToWorkingTime(At(4, 17))));
        Assert.Equal(At(4, 17), cal.ToRealTimeFinish(cal.ToWorkingTime(At(5, 10))));
        Assert.Equal(-(480 + 240), cal.GetWorkingMinutesBetween(At(1, 12), At(0, 8))); // backwards is negative
        Assert.Equal(int.MaxValue, cal.ToWorkingTime(int.MaxValue));                    // no date stays no date
    }

    [Fact]
    public void ExceptionHolidayIsSkipped()
    {
        var cal = FiveDay(new() { [Monday.AddDays(2)] = Off });           // Wednesday off
        Assert.Equal(2 * 480, cal.GetWorkingMinutesBetween(At(0, 8), At(3, 8)));
        Assert.Equal(At(3, 8), cal.ToRealTimeStart(2 * 480));            // Tuesday's end starts on Thursday
        Assert.Equal(At(3, 17), cal.ToRealTimeFinish(cal.ToWorkingTime(At(1, 8)) + 2 * 480));
        // Inside the holiday: the next start is Thursday 08:00 and work is not in progress.
        Assert.Equal(At(3, 8), cal.ShiftToNextStartOrFinish(At(2, 10)));
        Assert.Equal(0, cal.GetRealTimeDistanceToNextNonworkingPeriod(At(2, 10)));
        // A finish at the end of a period and a time within one are kept.
        Assert.Equal(At(1, 17), cal.ShiftToNextStartOrFinish(At(1, 17)));
        Assert.Equal(At(1, 9), cal.ShiftToNextStartOrFinish(At(1, 9)));
        Assert.Equal(180, cal.GetRealTimeDistanceToNextNonworkingPeriod(At(1, 9)));
    }

    [Fact]
    public void TwentyFourHourCalendarRunsUntilItsHoliday()
    {
        var week = new[] { AllDay, AllDay, AllDay, AllDay, AllDay, AllDay, AllDay };
        var open = new Calendars.ProcessedCalendar(Monday, week, new Dictionary<DateTime, (int, int)[]>());
        Assert.Equal(At(9, 5), open.ToRealTimeFinish(open.ToWorkingTime(At(2, 5)) + 7 * Day));
        Assert.Equal(int.MaxValue, open.GetRealTimeDistanceToNextNonworkingPeriod(At(3, 0)));

        var withHoliday = new Calendars.ProcessedCalendar(Monday, week, new Dictionary<DateTime, (int, int)[]> { [Monday.AddDays(10)] = Off });
        Assert.Equal(At(10, 0) - At(3, 6), withHoliday.GetRealTimeDistanceToNextNonworkingPeriod(At(3, 6)));
        Assert.Equal(At(11, 0), withHoliday.ToRealTimeStart(10 * Day));
        Assert.Equal(At(10, 0), withHoliday.ToRealTimeFinish(10 * Day));
    }

    [Fact]
    public void BaseDateWithTimeOfDayAndTimesBeforeIt()
    {
        // Minute 0 is Monday 10:00; the previous Friday 16:00 lies 1 working hour (Friday) + 2 (Monday) before it.
        var cal = new Calendars.ProcessedCalendar(Monday.AddHours(10), [Off, Office, Office, Office, Office, Office, Off], new Dictionary<DateTime, (int, int)[]>());
        Assert.Equal(0, cal.ToWorkingTime(0));
        var fridayFour = -(3 * Day - 6 * 60);
        Assert.Equal(-180, cal.ToWorkingTimeForPotentialNegative(fridayFour));
        Assert.Equal(fridayFour, cal.ToRealTimeStart(-180));
        Assert.Equal(180, cal.GetWorkingMinutesBetweenForPotentialNegativeStart(fridayFour, 0));
        Assert.Equal(-1, Calendars.dateTimeToMinForPotentialNegative(Monday.AddHours(10), Monday.AddHours(10).AddSeconds(-30)));
        Assert.Equal(90, Calendars.dateTimeToMin(Monday.AddHours(10), Monday.AddHours(11.5)));
    }
}
