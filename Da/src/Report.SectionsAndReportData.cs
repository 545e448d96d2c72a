/*
 * Lists activity paths from each source and defines the report's sections and state. CollectPaths
 * turns each path index into labels through PathStrings, and each source has numPaths[source]
 * paths. LoadedReportSection is either the project overview or a numbered Period. Its ordering,
 * equality and hash all rank the overview first and then compare periods by number. ReportData
 * holds the loaded section's ordinal, the saved timeline zoom for each section and the view
 * models, and section changes produce updated copies of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Da
{
  public static partial class Report
  {
    /// Returns all paths from sources to targets.
    static IEnumerable<ActivityLabel<string, string>[]> CollectPaths(Types.UnifiedNetwork network, DelayCalculation.CachedScheduleInputsAndOutputs inputsAndOutputs, List<int> pathsSources, Dictionary<int, List<int>> pathsSuccs, Dictionary<int, int> numPaths)
    {
      // Every PathStrings call reuses and clears these two buffers. Each yielded array is a new
      // copy made by ToArray, so a caller can keep it while the enumeration goes on.
      var path = new List<int>();
      var pathStrings = new List<ActivityLabel<string, string>>();
      foreach (var source in pathsSources)
      {
        // The first pass yields path 0 of every source, so all sources' first paths come before
        // any source's second path.
        yield return PathStrings(network, inputsAndOutputs, pathsSuccs, numPaths, path, pathStrings, source, 0);
      }
      foreach (var source in pathsSources)
      {
        // The second pass yields the remaining path indices. For example, numPaths 3 gives k = 1
        // and 2, and a source with numPaths 1 adds nothing here.
        for (var k = 1; k <= numPaths[source] - 1; k++)
        {
          yield return PathStrings(network, inputsAndOutputs, pathsSuccs, numPaths, path, pathStrings, source, k);
        }
      }
    }

    public abstract partial class LoadedReportSection : IEquatable<LoadedReportSection>, IComparable<LoadedReportSection>, IComparable
    {
      internal class _ProjectOverview : LoadedReportSection
      {
        internal _ProjectOverview()
        {
        }
      }

      public class Period : LoadedReportSection
      {
        internal readonly int item;

        internal Period(int item)
        {
          this.item = item;
        }

        public int Item => item;
      }

      /// <summary>
      /// Rank 0 for the overview and 1 for any Period. CompareTo and Equals both check this rank
      /// before comparing period numbers.
      /// </summary>
      static int CaseOrder(LoadedReportSection section) => section is Period ? 1 : 0;

      public override string ToString() =>
        this is Period period ? $"Period {period.item}" : "ProjectOverview";

      public int CompareTo(LoadedReportSection obj)
      {
        if (obj == null)
        {
          return 1;
        }
        var thisOrder = CaseOrder(this);
        var otherOrder = CaseOrder(obj);
        if (thisOrder != otherOrder)
        {
          // The result is -1 or 1, so the overview sorts before every period.
          return thisOrder - otherOrder;
        }
        if (this is Period thisPeriod && obj is Period otherPeriod)
        {
          return thisPeriod.item.CompareTo(otherPeriod.item);
        }
        return 0;
      }

      public int CompareTo(object obj) => CompareTo((LoadedReportSection)obj);

      /// <summary>
      /// All overview instances hash to 0. A period's hash depends only on its item, so equal
      /// periods hash alike, which matches Equals.
      /// </summary>
      public sealed override int GetHashCode()
      {
        if (this is Period period)
        {
          return -1640531527 + (period.item + (1 << 6));
        }
        return 0;
      }

      public bool Equals(LoadedReportSection obj)
      {
        if (obj == null)
        {
          return false;
        }
        if (CaseOrder(this) != CaseOrder(obj))
        {
          return false;
        }
        if (this is Period thisPeriod && obj is Period otherPeriod)
        {
          return thisPeriod.item == otherPeriod.item;
        }
        // Two overview instances are equal whatever their identity.
        return true;
      }

      public sealed override bool Equals(object obj) =>
        obj is LoadedReportSection section && Equals(section);
    }

    /// <summary>
    /// goToSection uses a with-expression to make changed copies of this record. The vm and
    /// exportVM references are carried into each copy, and storedTimelineAdjustments is keyed by
    /// section ordinal.
    /// </summary>
    public sealed record ReportData
    (
      ProjectOverviewData overview, /// Contains calculations global to the project.
      UtilFs.Collections.TypedIndexArray<PeriodData> periods,  /// Contains calculations dependent on periods.
      int loadedSection, /// The ordinal of the section being currently shown
      UtilFs.Collections.TypedIndexArray<LoadedReportSection> sections,
      /// Same structure as timelineAdjustments but as the union of scheduled and unscheduled.
      Microsoft.FSharp.Collections.FSharpMap<int, (Shared.ActivityTimelineTransform transform, Shared.TimescaleRange range)> storedTimelineAdjustments, /// Used for export calculations.
      ReportDataVM vm,
      ExportVM exportVM
    );
  }
}
