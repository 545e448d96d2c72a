/*
 * Defines the options that decide how Gantt activities are sorted, grouped and filtered. It also
 * defines the error values a schedule export can end with, and the view model state bound during
 * an export. BuiltInActivityFilter and ExportError are tagged values whose equality, hashing and
 * ordering go by an integer tag, plus the wrapped ExportScheduleError in the failed-export case.
 * FilterGroupSortOptions compares field by field through a supplied comparer, so its filter set
 * takes part in structural equality. ExportVM raises PropertyChanged from its setters, and also
 * raises CanExport whenever an input it depends on changes, so bound controls re-check whether an
 * export may start.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.FSharp.Core;
using ActivitySortField = Da.Shared.ActivitySortField;
using ExportScheduleError = Drarotro.XerOutput.ExportScheduleError;

namespace Da;

public static partial class Gantt {
  public sealed partial class BuiltInActivityFilter
    : IEquatable<BuiltInActivityFilter>, IStructuralEquatable, IComparable<BuiltInActivityFilter>, IComparable, IStructuralComparable {

    /// <summary>
    /// Finds the name by reflection: the first public static property of this type whose value
    /// equals this instance; when none matches, the tag number is shown instead.
    /// </summary>
    public override string ToString() {
      var caseProperty = typeof(BuiltInActivityFilter)
        .GetProperties(BindingFlags.Public | BindingFlags.Static)
        .FirstOrDefault(p => p.PropertyType == typeof(BuiltInActivityFilter) && Equals(p.GetValue(null)));
      return caseProperty?.Name ?? _tag.ToString();
    }

    /// <summary>
    /// Orders by tag alone and treats null as smaller; for tags 3 and 1 the result is 3 - 1 = 2, a
    /// positive value meaning this one sorts after.
    /// </summary>
    public int CompareTo(BuiltInActivityFilter? obj) {
      if (obj is null) return 1;
      return _tag == obj._tag ? 0 : _tag - obj._tag;
    }

    public int CompareTo(object? obj) => CompareTo((BuiltInActivityFilter?)obj);

    /// <summary>
    /// The comparer is ignored, and an argument of another type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    public int CompareTo(object? obj, IComparer comp) => CompareTo((BuiltInActivityFilter?)obj);

    /// <summary>
    /// The tag is the hash, so equal filters, which share a tag, always hash alike.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => _tag;

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(object? obj, IEqualityComparer comp) =>
      obj is BuiltInActivityFilter other && _tag == other._tag;

    public bool Equals(BuiltInActivityFilter? obj) => obj is not null && _tag == obj._tag;

    public override bool Equals(object? obj) => obj is BuiltInActivityFilter other && Equals(other);
  }

  [Serializable]
  public sealed record FilterGroupSortOptions(
    ActivitySortField sortField,
    bool sortAscending,
    bool groupByWbs,
    bool enableFiltering,
    bool mustMatchAllFilters,
    ReadOnlyHashSet<BuiltInActivityFilter> activeFilters
  ) : IStructuralEquatable {
    /// <summary>
    /// True for anything other than WBS grouping with activity ID ascending; for example, grouping
    /// by WBS but sorting by ID descending gives true.
    /// </summary>
    public bool HasCustomGroupOrSort => !(groupByWbs && sortField.Equals(ActivitySortField.ActivityId) && sortAscending);

    private static string Lower(bool value) => value ? "true" : "false";

    public override string ToString() =>
      $"{{ sortField = {sortField}\n" +
      $"  sortAscending = {Lower(sortAscending)}\n" +
      $"  groupByWbs = {Lower(groupByWbs)}\n" +
      $"  enableFiltering = {Lower(enableFiltering)}\n" +
      $"  mustMatchAllFilters = {Lower(mustMatchAllFilters)}\n" +
      $"  activeFilters = {activeFilters} }}";

    public int GetHashCode(IEqualityComparer comp) {
      // Each field is folded into the running hash with a shift-and-add step and the fixed
      // constant shown, starting from the filter set and ending with the sort field, so reordering
      // the steps changes every hash.
      static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

      var hash = 0;
      hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, activeFilters));
      hash = Mix(hash, mustMatchAllFilters ? 1 : 0);
      hash = Mix(hash, enableFiltering ? 1 : 0);
      hash = Mix(hash, groupByWbs ? 1 : 0);
      hash = Mix(hash, sortAscending ? 1 : 0);
      hash = Mix(hash, sortField.GetHashCode(comp));
      return hash;
    }

    /// <summary>
    /// Kept in step with GetHashCode: the same six fields, with the filter set compared through the
    /// given comparer.
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp) =>
      obj is FilterGroupSortOptions other
      && sortField.Equals(other.sortField, comp)
      && sortAscending == other.sortAscending
      && groupByWbs == other.groupByWbs
      && enableFiltering == other.enableFiltering
      && mustMatchAllFilters == other.mustMatchAllFilters
      && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, activeFilters, other.activeFilters);
  }

  [Serializable]
  public class ExportError : IEquatable<ExportError>, IStructuralEquatable {
    /// <summary>
    /// Values 0 to 3 select the case; tag 2 is set by the ScheduleExportFailed constructor, and the
    /// casts below assume any tag-2 value is one.
    /// </summary>
    internal readonly int _tag;

    /// <summary>
    /// Cases without data are shared single instances, one object each for tags 0, 1 and 3.
    /// </summary>
    private static readonly ExportError _couldNotCreateDirectory = new(0);
    private static readonly ExportError _directoryOverwriteScanFailed = new(1);
    private static readonly ExportError _unknown = new(3);

    internal ExportError(int tag) {
      _tag = tag;
    }

    public static ExportError CouldNotCreateDirectory => _couldNotCreateDirectory;
    public bool IsCouldNotCreateDirectory => Tag == 0;

    public static ExportError DirectoryOverwriteScanFailed => _directoryOverwriteScanFailed;
    public bool IsDirectoryOverwriteScanFailed => Tag == 1;

    /// <summary>
    /// Each call allocates a new wrapper, so two such errors match through Equals, not through
    /// reference identity.
    /// </summary>
    public static ExportError NewScheduleExportFailed(ExportScheduleError item) => new ScheduleExportFailed(item);
    public bool IsScheduleExportFailed => Tag == 2;

    public static ExportError Unknown => _unknown;
    public bool IsUnknown => Tag == 3;

    public int Tag => _tag;

    /// <summary>
    /// Tag 2 prints the wrapped ExportScheduleError after the case name; any tag other than 0, 1 or
    /// 2 prints Unknown.
    /// </summary>
    public override string ToString() => Tag switch {
      0 => "CouldNotCreateDirectory",
      1 => "DirectoryOverwriteScanFailed",
      2 => $"ScheduleExportFailed {((ScheduleExportFailed)this).Item}",
      _ => "Unknown"
    };

    public int GetHashCode(IEqualityComparer comp) {
      if (this is ScheduleExportFailed failed) {
        const int seed = 2;
        // The shift term is (2 << 6) + (2 >> 2) = 128 + 0 = 128, so the hash is the constant plus
        // the item's hash plus 128; the other cases hash to their bare tag.
        return -1640531527 + (failed.Item.GetHashCode(comp) + ((seed << 6) + (seed >> 2)));
      }
      return _tag;
    }

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(object? obj, IEqualityComparer comp) {
      // Differing tags end the check early; only the failed-export case has data left to compare,
      // and that comparison uses the given comparer.
      if (obj is not ExportError other || _tag != other._tag) return false;
      if (Tag == 2) {
        return ((ScheduleExportFailed)this).Item.Equals(((ScheduleExportFailed)other).Item, comp);
      }
      return true;
    }

    public bool Equals(ExportError? obj) {
      if (obj is null || _tag != obj._tag) return false;
      if (Tag == 2) {
        return ((ScheduleExportFailed)this).Item.Equals(((ScheduleExportFailed)obj).Item);
      }
      return true;
    }

    public override bool Equals(object? obj) => obj is ExportError other && Equals(other);

    [Serializable]
    public class ScheduleExportFailed : ExportError {
      internal readonly ExportScheduleError item;

      /// <summary>
      /// Fixes the tag at 2 through the base constructor, so Tag, IsScheduleExportFailed and the
      /// casts in the base class recognise this subclass.
      /// </summary>
      internal ScheduleExportFailed(ExportScheduleError item) : base(2) {
        this.item = item;
      }

      public ExportScheduleError Item => item;
    }
  }

  [Serializable]
  public partial class ExportVM : INotifyPropertyChanged {
    /// <summary>
    /// All change notifications go through this one event; the null-conditional raise means nothing
    /// happens while no handler is attached.
    /// </summary>
    private event PropertyChangedEventHandler? _propertyChanged;

    public BrowseExportPathCommand BrowseCommand { get; }
    private string? _exportDirectory;
    public string? ExportDirectory {
      get => _exportDirectory;
      set {
        // Only a real change raises events, using ordinal comparison, so setting the same path
        // again is silent; CanExport is raised as well because it reads this value.
        if (!string.Equals(value, _exportDirectory)) {
          _exportDirectory = value;
          _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExportDirectory)));
          _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanExport)));
        }
      }
    }

    private string? _resultMessage;
    private bool _resultMessageIsError;

    private bool _exportStartOfPeriod;
    public bool ExportStartOfPeriod {
      get => _exportStartOfPeriod;
      set {
        // Unlike ExportDirectory, this setter raises both events even when the value is unchanged.
        _exportStartOfPeriod = value;
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExportStartOfPeriod)));
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanExport)));
      }
    }

    private bool _exportHalfStep;

    public bool ExportHalfStep {
      get => _exportHalfStep;
      set {
        _exportHalfStep = value;
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExportHalfStep)));
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanExport)));
      }
    }

    /// <summary>
    /// Needs a non-empty directory and at least one variant; with a directory set and both variants
    /// off, the result is false.
    /// </summary>
    public bool CanExport =>
      !(string.IsNullOrEmpty(ExportDirectory))
      && (ExportStartOfPeriod || ExportHalfStep);

    /// <summary>
    /// Any int is stored and announced as given; no range is enforced here.
    /// </summary>
    private int _percentComplete;
    public int PercentComplete {
      get => _percentComplete;
      set {
        _percentComplete = value;
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PercentComplete)));
      }
    }

    /// <summary>
    /// Neither this flag nor PercentComplete feeds CanExport, so changing either raises only its
    /// own name.
    /// </summary>
    private bool _isExporting;
    public bool IsExporting {
      get => _isExporting;
      set {
        _isExporting = value;
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExporting)));
      }
    }

    private bool _autoOpen;
    public bool AutoOpen {
      get => _autoOpen;
      set {
        _autoOpen = value;
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AutoOpen)));
      }
    }
  }
}
