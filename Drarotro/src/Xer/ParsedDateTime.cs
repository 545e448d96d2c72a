/*
 * A date value of an XER file ("2024-03-01 08:00", seconds allowed), parsed straight from the
 * bytes of a row value (see XerParsingHelpers). It holds the DateTime ticks (ticks); an empty
 * or unreadable value is None (0), so dates compare and hash as plain numbers.
 */
namespace Drarotro;

using System;
using System.Collections;

public readonly struct ParsedDateTime : IEquatable<ParsedDateTime>, IStructuralEquatable
{
    /// <summary>
    /// DateTime ticks of the date; 0 when the file gave no date.
    /// </summary>
    public readonly long ticks;

    public ParsedDateTime(long ticks)
    {
        this.ticks = ticks;
    }

    public static ParsedDateTime None => default;

    public bool IsNone => ticks == 0;

    public DateTime dateTime => new DateTime(ticks);

    /// <summary>
    /// Parses "yyyy-MM-dd HH:mm" with optional ":ss"; anything else gives None.
    /// </summary>
    public static ParsedDateTime parse(ReadOnlySpan<byte> value)
    {
        if (value.Length != 16 && value.Length != 19
            || value[4] != '-' || value[7] != '-' || value[10] != ' ' || value[13] != ':'
            || value.Length == 19 && value[16] != ':')
        {
            return None;
        }
        var year = digits(value[..4]);
        var month = digits(value[5..7]);
        var day = digits(value[8..10]);
        var hour = digits(value[11..13]);
        var minute = digits(value[14..16]);
        var second = value.Length == 19 ? digits(value[17..19]) : 0;
        if (year < 1 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month)
            || hour < 0 || hour > 23 || minute < 0 || minute > 59 || second < 0 || second > 59)
        {
            return None;
        }
        return new ParsedDateTime(new DateTime(year, month, day, hour, minute, second).Ticks);
    }

    /// <summary>
    /// The number the digits spell, or -1 if any byte is not a digit.
    /// </summary>
    static int digits(ReadOnlySpan<byte> text)
    {
        var result = 0;
        foreach (var b in text)
        {
            if (b < '0' || b > '9')
            {
                return -1;
            }
            result = 10 * result + (b - '0');
        }
        return result;
    }

    public bool Equals(ParsedDateTime other) => ticks == other.ticks;

    public override bool Equals(object obj) => obj is ParsedDateTime other && Equals(other);

    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);

    public override int GetHashCode() => ticks.GetHashCode();

    public int GetHashCode(IEqualityComparer comp) => GetHashCode();
}
