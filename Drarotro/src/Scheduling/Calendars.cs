/*
 * Working-time arithmetic of the scheduling engine. Times are int minutes from a base date
 * (int.MaxValue = no actual date, int.MinValue = no logical date). A ProcessedCalendar is a weekly
 * pattern of working periods plus exception days; its working time is the count of working minutes
 * from minute 0 of the base date (negative before it). A start maps forward to the next working
 * minute, a finish back to the end of the previous working period. The calendar keeps per-day
 * cumulative working minutes over the days that carry exceptions (binary search there) and
 * extends the weekly pattern arithmetically outside them, so every function is exact at any date.
 * IndexValues / NegatedIndexValues are the index tables that Vectorization.VectorIndexTables fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drarotro.Scheduling
{
    public static class Calendars
    {
        internal static readonly int[] IndexValues = new int[System.Numerics.Vector<int>.Count];
        internal static readonly int[] NegatedIndexValues = new int[System.Numerics.Vector<int>.Count];

        /// <summary>Whole minutes from baseDate to d, for d not before baseDate.</summary>
        public static int dateTimeToMin(DateTime baseDate, DateTime d) =>
            (int)((d - baseDate).Ticks / TimeSpan.TicksPerMinute);

        /// <summary>Minutes from baseDate to d, rounded down, so a d before baseDate gives the
        /// (negative) minute that contains it.</summary>
        public static int dateTimeToMinForPotentialNegative(DateTime baseDate, DateTime d) =>
            (int)FloorDiv((d - baseDate).Ticks, TimeSpan.TicksPerMinute);

        static long FloorDiv(long a, long b) => a >= 0 ? a / b : -((-a + b - 1) / b);

        const int MinutesPerDay = 1440;

        public sealed class ProcessedCalendar
        {
            /// <summary>
            /// baseDate: the DateTime of minute 0 (the base date of the schedule's minutes; the
            /// engine's other times must use the same base).
            /// weeklyPeriods: 7 arrays indexed by (int)DayOfWeek (0 = Sunday), each the working
            /// periods of that day as (start, finish) minutes of the day, 0 &lt;= start &lt; finish
            /// &lt;= 1440 (finish 1440 = midnight at the day's end); an empty array is a day off.
            /// exceptions: dates (time of day ignored) with their own periods in the same form,
            /// an empty array making the date non-working.
            /// Periods may come in any order; overlapping or touching ones are joined.
            /// </summary>
            public ProcessedCalendar(DateTime baseDate, (int start, int finish)[][] weeklyPeriods,
                IReadOnlyDictionary<DateTime, (int start, int finish)[]> exceptions)
            {
                dayOffset = (int)(baseDate.TimeOfDay.Ticks / TimeSpan.TicksPerMinute);
                baseDay = baseDate.Date;
                weekly = weeklyPeriods.Select(Normalize).ToArray();
                weekMinutes = weekly.Sum(DayMinutes);

                var exceptionDays = exceptions.ToDictionary(kv => (int)(kv.Key.Date - baseDay).TotalDays, kv => Normalize(kv.Value));
                firstDay = exceptionDays.Count == 0 ? 0 : Math.Min(0, exceptionDays.Keys.Min());
                var lastDay = exceptionDays.Count == 0 ? 0 : Math.Max(0, exceptionDays.Keys.Max());
                var count = lastDay - firstDay + 1;
                tableDays = new (int start, int finish)[count][];
                tableCum = new long[count + 1];
                for (var i = 0; i < count; i++)
                {
                    var day = firstDay + i;
                    tableDays[i] = exceptionDays.TryGetValue(day, out var periods) ? periods : weekly[DayOfWeekIndex(day)];
                    tableCum[i + 1] = tableCum[i] + DayMinutes(tableDays[i]);
                }
                afterPrefix = new long[8];
                beforePrefix = new long[8];
                for (var r = 0; r < 7; r++)
                {
                    afterPrefix[r + 1] = afterPrefix[r] + DayMinutes(weekly[DayOfWeekIndex(firstDay + count + r)]);
                    beforePrefix[r + 1] = beforePrefix[r] + DayMinutes(weekly[DayOfWeekIndex(firstDay - 1 - r)]);
                }
                tableStretchEnd = new long[count];
                var endAfterTable = StretchEnd(firstDay + count);
                for (var i = count - 1; i >= 0; i--)
                {
                    var dayStart = (long)(firstDay + i) * MinutesPerDay;
                    var periods = tableDays[i];
                    tableStretchEnd[i] = periods.Length == 0 || periods[0].start > 0 ? dayStart
                        : periods[0].finish < MinutesPerDay ? dayStart + periods[0].finish
                        : i + 1 < count ? tableStretchEnd[i + 1] : endAfterTable;
                }
                originCum = WorkAbs(dayOffset);
            }

            readonly DateTime baseDay;
            readonly int dayOffset;                    // minutes from the base day's midnight to minute 0
            readonly (int start, int finish)[][] weekly;
            readonly long weekMinutes;
            readonly int firstDay;                     // first table day, counted from the base day
            readonly (int start, int finish)[][] tableDays;
            readonly long[] tableCum;                  // working minutes from firstDay to the start of each table day
            readonly long[] afterPrefix;               // working minutes of the first r weekly days after the table
            readonly long[] beforePrefix;              // working minutes of the last r weekly days before the table
            readonly long[] tableStretchEnd;           // StretchEnd of each table day
            readonly long originCum;                   // working minutes from firstDay to minute 0

            static (int start, int finish)[] Normalize((int start, int finish)[] periods)
            {
                var joined = new List<(int start, int finish)>();
                foreach (var p in periods.Where(p => p.finish > p.start).OrderBy(p => p.start))
                {
                    if (joined.Count > 0 && p.start <= joined[^1].finish)
                        joined[^1] = joined[^1] with { finish = Math.Max(joined[^1].finish, p.finish) };
                    else
                        joined.Add(p);
                }
                return joined.ToArray();
            }

            static long DayMinutes((int start, int finish)[] periods) => periods.Sum(p => (long)(p.finish - p.start));

            int DayOfWeekIndex(long day) => (int)(((int)baseDay.DayOfWeek + (day % 7 + 7)) % 7);

            (int start, int finish)[] Periods(long day) =>
                day >= firstDay && day < firstDay + tableDays.Length ? tableDays[day - firstDay] : weekly[DayOfWeekIndex(day)];

            // Working minutes from the start of firstDay to the start of day (negative before it).
            long CumAbs(long day)
            {
                var count = tableDays.Length;
                if (day < firstDay)
                {
                    var back = firstDay - day;
                    return -(back / 7 * weekMinutes + beforePrefix[back % 7]);
                }
                if (day <= firstDay + count)
                    return tableCum[day - firstDay];
                var ahead = day - firstDay - count;
                return tableCum[count] + ahead / 7 * weekMinutes + afterPrefix[ahead % 7];
            }

            // Working minutes from the start of firstDay to absolute minute u (minutes from the base day's midnight).
            long WorkAbs(long u)
            {
                var day = FloorDiv(u, MinutesPerDay);
                var minute = (int)(u - day * MinutesPerDay);
                var work = CumAbs(day);
                foreach (var (start, finish) in Periods(day))
                {
                    if (start >= minute) break;
                    work += Math.Min(minute, finish) - start;
                }
                return work;
            }

            // The earliest absolute minute at which x working minutes (counted from firstDay) have elapsed.
            long FinishAbs(long x)
            {
                var count = tableDays.Length;
                long day;
                if (x > 0 && x <= tableCum[count])
                {
                    // smallest i with tableCum[i] >= x; the x-th minute lies in day i - 1
                    int lo = 1, hi = count;
                    while (lo < hi)
                    {
                        var mid = (lo + hi) / 2;
                        if (tableCum[mid] >= x) hi = mid; else lo = mid + 1;
                    }
                    day = firstDay + lo - 1;
                }
                else
                {
                    if (weekMinutes == 0)
                        return x <= 0 ? (long)firstDay * MinutesPerDay : long.MaxValue / 4;
                    // a day boundary before the target from which whole weeks are skipped, then days walked
                    long lower = x <= 0
                        ? firstDay - 7 * (FloorDiv(-x, weekMinutes) + 1)
                        : firstDay + count + 7 * ((x - tableCum[count] - 1) / weekMinutes);
                    var next = lower + 1;
                    while (CumAbs(next) < x) next++;
                    day = next - 1;
                }
                var rest = x - CumAbs(day);
                foreach (var (start, finish) in Periods(day))
                {
                    if (rest <= finish - start) return day * MinutesPerDay + start + rest;
                    rest -= finish - start;
                }
                return day * MinutesPerDay + MinutesPerDay;
            }

            static int ToInt(long v) => v >= int.MaxValue ? int.MaxValue : v <= int.MinValue ? int.MinValue : (int)v;

            static bool IsNoDate(int t) => t == int.MaxValue || t == int.MinValue;

            int WorkingTime(int t) => ToInt(WorkAbs((long)t + dayOffset) - originCum);

            int RealTimeFinish(int w) => ToInt(FinishAbs((long)w + originCum) - dayOffset);

            int RealTimeStart(int w) => ToInt(FinishAbs((long)w + 1 + originCum) - dayOffset - 1);

            // The absolute minute at which work running from midnight at the start of day stops
            // (day's own start when it does not start working at midnight; long.MaxValue: never).
            long StretchEnd(long day)
            {
                while (true)
                {
                    if (day >= firstDay && day < firstDay + tableDays.Length)
                        return tableStretchEnd[day - firstDay];
                    var periods = Periods(day);
                    if (periods.Length == 0 || periods[0].start > 0) return day * MinutesPerDay;
                    if (periods[0].finish < MinutesPerDay) return day * MinutesPerDay + periods[0].finish;
                    if (day >= firstDay + tableDays.Length && weekMinutes == 7 * MinutesPerDay) return long.MaxValue;
                    day++;
                }
            }

            int DistanceToNextNonworkingPeriod(int t)
            {
                var u = (long)t + dayOffset;
                var day = FloorDiv(u, MinutesPerDay);
                var minute = (int)(u - day * MinutesPerDay);
                foreach (var (start, finish) in Periods(day))
                {
                    if (minute < start) break;
                    if (minute < finish)
                    {
                        var end = finish < MinutesPerDay ? day * MinutesPerDay + finish : StretchEnd(day + 1);
                        return end == long.MaxValue ? int.MaxValue : ToInt(end - u);
                    }
                }
                return 0;
            }

            /// <summary>Working time at real time t; a no-date value stays as it is.</summary>
            public int ToWorkingTime(int t) => IsNoDate(t) ? t : WorkingTime(t);

            /// <summary>ToWorkingTime for a t known to be a real date (no no-date check).</summary>
            public int ToWorkingTimeUnsafe(int t) => WorkingTime(t);

            /// <summary>ToWorkingTime where t may lie before the base date, so a negative t
            /// (even int.MinValue) is a real time; int.MaxValue stays no date.</summary>
            public int ToWorkingTimeForPotentialNegative(int t) => t == int.MaxValue ? t : WorkingTime(t);

            /// <summary>The real minute at which the working minute after working time w starts
            /// (a start moves forward to the next working minute); a no-date value stays.</summary>
            public int ToRealTimeStart(int w) => IsNoDate(w) ? w : RealTimeStart(w);

            public int ToRealTimeStartUnsafe(int w) => RealTimeStart(w);

            /// <summary>The earliest real minute at which working time w is reached (a finish
            /// moves back to the end of the previous working period); a no-date value stays.</summary>
            public int ToRealTimeFinish(int w) => IsNoDate(w) ? w : RealTimeFinish(w);

            public int ToRealTimeFinishUnsafe(int w) => RealTimeFinish(w);

            /// <summary>t itself when it is in or at the end of a working period, else the start
            /// of the next working period; a no-date value stays.</summary>
            public int ShiftToNextStartOrFinish(int t)
            {
                if (IsNoDate(t)) return t;
                var w = WorkingTime(t);
                return RealTimeFinish(w) == t ? t : RealTimeStart(w);
            }

            /// <summary>Working minutes from a to b (negative when b is before a); int.MaxValue
            /// when either is a no-date value.</summary>
            public int GetWorkingMinutesBetween(int a, int b) =>
                IsNoDate(a) || IsNoDate(b) ? int.MaxValue : WorkingTime(b) - WorkingTime(a);

            public int GetWorkingMinutesBetweenUnsafe(int a, int b) => WorkingTime(b) - WorkingTime(a);

            /// <summary>GetWorkingMinutesBetween where a may lie before the base date (any a is a
            /// real time); int.MaxValue when b is a no-date value.</summary>
            public int GetWorkingMinutesBetweenForPotentialNegativeStart(int a, int b) =>
                IsNoDate(b) ? int.MaxValue : WorkingTime(b) - WorkingTime(a);

            /// <summary>Real minutes from t to the next non-working minute: 0 when t is not in
            /// working time, int.MaxValue when work never stops (24-hour week, no exception
            /// ahead) or t is a no-date value.</summary>
            public int GetRealTimeDistanceToNextNonworkingPeriod(int t) =>
                IsNoDate(t) ? int.MaxValue : DistanceToNextNonworkingPeriod(t);

            public int GetRealTimeDistanceToNextNonworkingPeriodUnsafe(int t) => DistanceToNextNonworkingPeriod(t);

            /// <summary>As GetRealTimeDistanceToNextNonworkingPeriod where t may lie before the
            /// base date (any t but int.MaxValue is a real time).</summary>
            public int GetRealTimeDistanceToNextNonworkingPeriodForPotentialNegative(int t) =>
                t == int.MaxValue ? int.MaxValue : DistanceToNextNonworkingPeriod(t);
        }
    }
}
