/*
 * Tests of the Drarotro.Cs helpers that work on raw UTF-8 bytes: numbering activity IDs, merging
 * and searching case-insensitive activity strings, splitting a pipe stream into lines, and a
 * vectorized maximum. The sets and the line reader take byte input, so strings are converted with
 * B, and results are turned back into text only for the assertions.
 */
using System.IO.Pipelines;
using System.Text;
using Drarotro.Cs;
using Xunit;

namespace Drarotro.Tests;

public class DrarotroCsTests
{
    static byte[] B(string s) => Encoding.UTF8.GetBytes(s);

    [Fact]
    public void ActivityIdSet_numbers_ids_in_insertion_order()
    {
        var set = new ActivityIdSet();
        set.Add(B("A100"));
        set.Add(B("A010"));
        // An ID's index is its insertion position, and a prefix such as A1 matches nothing.
        Assert.Equal(1, set.TryGetIndex(B("A010")));
        Assert.Equal(0, set.TryGetIndex(B("A100")));
        Assert.Null(set.TryGetIndex(B("A1")));
        // Adding a known ID throws, and the count stays at two.
        Assert.Throws<InvalidOperationException>(() => set.Add(B("A100")));
        Assert.Equal(2, set.Count);
    }

    [Fact]
    public void ActivityStringsSet_dedupes_case_insensitively_merges_and_searches()
    {
        var first = new ActivityStringsSet();
        first.Add(B("MS1"), B("Pump Installed"));
        // Differing case counts as the same entry: MS1 gets a count of 2 and keeps its first
        // spelling, and the same happens to MS2 when the second set is merged in by AddRange.
        first.Add(B("ms1"), B("PUMP INSTALLED"));
        first.Add(B("MS2"), B("Handover"));
        var second = new ActivityStringsSet();
        second.Add(B("Ms2"), B("handover"));
        second.Add(B("MS3"), B("Roof"));
        first.AddRange(second);

        var list = first.BuildSortedList(CancellationToken.None, Encoding.UTF8, false);
        var pairs = list.OrderedIndices
            .Select(i => (list.AllocateActivityId(i), list.AllocateActivityName(i), list.GetCount(i)))
            .ToList();
        Assert.Equal(3, pairs.Count);
        Assert.Contains(("MS1", "Pump Installed", 2), pairs);
        Assert.Contains(("MS2", "Handover", 2), pairs);
        // Only the entry counted once is pinned to the end; the order of the two others is not
        // checked.
        Assert.Equal(("MS3", "Roof", 1), pairs[^1]);

        var found = new List<int>();
        // Search ignores case and matches names as well as IDs: "roof" finds MS3, and "Ms" finds
        // all three.
        list.Search("roof", found);
        Assert.Equal("MS3", list.AllocateActivityId(Assert.Single(found)));
        found.Clear();
        list.Search("Ms", found);
        Assert.Equal(3, found.Count);
    }

    [Fact]
    public async Task LineByLinePipeReader_joins_lines_split_across_segments_and_returns_an_unterminated_last_line()
    {
        var pipe = new Pipe();
        var reader = new LineByLinePipeReader(pipe.Reader);
        // The first part is flushed before the rest is written, so the first line spans two
        // segments and has to be joined.
        await pipe.Writer.WriteAsync(B("first li"));
        await pipe.Writer.FlushAsync();
        var writing = Task.Run(async () =>
        {
            await pipe.Writer.WriteAsync(B("ne\r\nsecond\n"));
            await pipe.Writer.CompleteAsync();
        });

        var lines = new List<string>();
        while (await reader.TryReadLine() is { } line)
        {
            lines.Add(Encoding.UTF8.GetString(line.Span));
        }
        await writing;
        // Only \n ends a line, so the \r stays on the first line; LastReadLineNumber is 1 after
        // two lines, which makes it zero-based.
        Assert.Equal(new[] { "first line\r", "second" }, lines);
        Assert.Equal(1, reader.LastReadLineNumber);

        var unterminated = new Pipe();
        await unterminated.Writer.WriteAsync(B("a\nlast"));
        await unterminated.Writer.CompleteAsync();
        var tail = new LineByLinePipeReader(unterminated.Reader);
        // After the first line, the unterminated "last" is still returned once the writer is
        // complete, and then null.
        await tail.TryReadLine();
        Assert.Equal("last", Encoding.UTF8.GetString((await tail.TryReadLine())!.Value.Span));
        Assert.Null(await tail.TryReadLine());
    }

    [Fact]
    public void DataProcessing_Max_reads_the_tail_past_the_last_whole_vector()
    {
        // The length of 2 vector widths plus 3 leaves a three-element tail; values run 0, -1, -2,
        // and so on, so 42 can only be found if the tail is read.
        var values = Enumerable.Range(0, 2 * System.Numerics.Vector<int>.Count + 3).Select(i => -i).ToArray();
        values[^1] = 42;
        Assert.Equal(42, DataProcessing.Max(values));
        Assert.Throws<ArgumentException>(() => DataProcessing.Max(Array.Empty<int>()));
    }
}
