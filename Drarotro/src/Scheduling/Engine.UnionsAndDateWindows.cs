/*
 * Defines two closed case types used by the engine, together with the remaining-date window
 * functions that the forward pass calls. BackwardPassTarget distinguishes an activity carrying one
 * int from a data-less project-finish case. CriticalSetCalculationMode is either the shared Normal
 * value or AnalyzeSetAdditionTime carrying a bool array, with equality and hashing over that
 * array. Each window class is a unit-argument function whose fields capture one activity's inputs,
 * and its Invoke returns a remaining (start, finish) pair. LogicalWindowThunk hands off to
 * ActivityWindowThunk whenever a logical finish exists, and ActivityWindowThunk may add a
 * corrected finish to the caller's dictionary as a side effect.
 */
using System.Collections.Generic;

using static Drarotro.Scheduling.Calendars;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Quotations;

using UtilFs;
using UtilFs.Collections;

namespace Drarotro.Scheduling {

	public static partial class Engine {

		#region Backward pass target

		public abstract partial class BackwardPassTarget :
			System.IEquatable<BackwardPassTarget>,
			System.Collections.IStructuralEquatable,
			System.IComparable<BackwardPassTarget>,
			System.IComparable,
			System.Collections.IStructuralComparable
		{
			/// <summary>
			/// This case carries one int, exposed read-only as Item. Two Activity values are equal
			/// exactly when these ints match.
			/// </summary>
			[System.Serializable]
			[System.Diagnostics.DebuggerTypeProxy(typeof(ActivityDebugView))]
			[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
			public class Activity : BackwardPassTarget {
				internal readonly int item;
				internal Activity(int item) => this.item = item;

				/// <inheritdoc/> 
				public int Item => this.item;
			}
			
			/// <summary>
			/// This case carries no data. Under the equality rules below, it equals every other
			/// non-Activity instance.
			/// </summary>
			[System.Serializable]
			[System.Diagnostics.DebuggerTypeProxy(typeof(ProjectFinishDebugView))]
			[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
			internal class _ProjectFinish : BackwardPassTarget {
				internal _ProjectFinish() { }
			}

			/// <summary>
			/// The debugger proxies hide the wrapped object and show only the case's payload, so
			/// the project-finish view shows nothing.
			/// </summary>
			internal class ProjectFinishDebugView {
				[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
				internal _ProjectFinish _obj;

				public ProjectFinishDebugView(_ProjectFinish obj) => this._obj = obj;
			}

			internal class ActivityDebugView {
				[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
				internal Activity _obj;

				public ActivityDebugView(Activity obj) => this._obj = obj;

				public int Item => this._obj.item;
			}

			/// <inheritdoc/>
			public bool Equals(object? obj, System.Collections.IEqualityComparer comparer) {
				// Equality is decided by case. Two Activity values compare their ints, two
				// non-Activity values are equal, and mixed cases or an argument that is not a
				// BackwardPassTarget are unequal. The comparer argument is not consulted.
				if (this is not null) {
					if (obj is BackwardPassTarget that) {
						bool 
							thisIsActivity = (this is Activity),
							otherIsActivity = (obj is Activity);
							
						if (thisIsActivity == otherIsActivity) {
							#pragma warning disable IDE0150
							return thisIsActivity
								? ((Activity)this).item == ((Activity)that).item
								: true;
							#pragma warning restore IDE0150
						} else return false;
					} else return false;
				} else return obj is null;
			}

			/// <inheritdoc/>
			public bool Equals(BackwardPassTarget? obj) {
				// Applies the same case rules to a typed argument. A null argument gives false.
				if (this is not null) {
					if (obj is not null) {
						bool 
							thisIsActivity = (this is Activity),
							otherIsActivity = (obj is Activity);
							
						if (thisIsActivity == otherIsActivity) {
							#pragma warning disable IDE0150
							return thisIsActivity
								? ((Activity)this).item == ((Activity)obj).item
								: true;
							#pragma warning restore IDE0150
						} else return false;
					} else return false;
				} else return obj is null;
			}

			/// <summary>
			/// Routes object equality to the typed overload so that both give the same answer. Any
			/// other argument type gives false.
			/// </summary>
			public sealed override bool Equals(object obj) =>
				obj is BackwardPassTarget that && this.Equals(that);
		}

		#endregion

		#region Critical set calculation mode

		/// <summary>
		/// Selects the critical set calculation mode: either Normal, or AnalyzeSetAdditionTime with
		/// a bool per entry of activityWillBeShifting.
		/// </summary>
		[System.Serializable]
		[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
		public abstract class CriticalSetCalculationMode :
			System.IEquatable<CriticalSetCalculationMode>,
			System.Collections.IStructuralEquatable
		{
			/// <summary>
			/// The internal constructor means that code outside the assembly can obtain a value
			/// only through Normal or NewAnalyzeSetAdditionTime.
			/// </summary>
			internal CriticalSetCalculationMode() { }
			
			/// <summary>
			/// Normal returns the single shared instance _unique_Normal on every access.
			/// </summary>
			[Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.UnionCase, 0)]
			public static CriticalSetCalculationMode Normal =>
				CriticalSetCalculationMode._unique_Normal;

			/// <summary>
			/// The CompilationMapping case index is 1 here and 0 for Normal, matching the values of
			/// Tag.
			/// </summary>
			[Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.UnionCase, 1)]
			public static CriticalSetCalculationMode NewAnalyzeSetAdditionTime(
				TypedIndexArray<bool> activityWillBeShifting
			) => new CriticalSetCalculationMode.AnalyzeSetAdditionTime(activityWillBeShifting);

			public bool IsNormal => this is _Normal;

			[System.Serializable]
			[System.Diagnostics.DebuggerTypeProxy(typeof(NormalDebugView))]
			[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
			internal class _Normal : CriticalSetCalculationMode {
				internal _Normal() { }
			}

			internal readonly static CriticalSetCalculationMode
				_unique_Normal = new _Normal();

			[System.Serializable]
			[System.Diagnostics.DebuggerTypeProxy(typeof(AnalyzeSetAdditionTimeDebugView))]
			[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
			public class AnalyzeSetAdditionTime : CriticalSetCalculationMode {
				internal readonly TypedIndexArray<bool> _activityWillBeShifting;
				internal AnalyzeSetAdditionTime(
					TypedIndexArray<bool> activityWillBeShifting
				) => this._activityWillBeShifting = activityWillBeShifting;

				/// <inheritdoc/>
				public TypedIndexArray<bool> activityWillBeShifting => this._activityWillBeShifting;
			}

			public bool IsAnalyzeSetAdditionTime => this is AnalyzeSetAdditionTime;

			/// <summary>
			/// Tag is 1 for AnalyzeSetAdditionTime and 0 for every other instance.
			/// </summary>
			public int Tag => this is AnalyzeSetAdditionTime ? 1 : 0;

			internal class NormalDebugView {
				[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
				internal _Normal _obj;

				public NormalDebugView(_Normal obj) => this._obj = obj;
			}

			internal class AnalyzeSetAdditionTimeDebugView {
				[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
				internal AnalyzeSetAdditionTime _obj;

				public AnalyzeSetAdditionTimeDebugView(AnalyzeSetAdditionTime obj) => this._obj = obj;

				public TypedIndexArray<bool> activityWillBeShifting => this._obj._activityWillBeShifting;
			}

			/// <summary>
			/// Both methods render the value with F# structured formatting. The debugger display
			/// uses the "%+0.8A" format and ToString uses "%+A".
			/// </summary>
			internal object __DebugDisplay() =>
				ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CriticalSetCalculationMode, string>>(
					new PrintfFormat<FSharpFunc<CriticalSetCalculationMode, string>, Unit, string, string, string>("%+0.8A")
				).Invoke(this);

			public override string ToString() =>
				ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CriticalSetCalculationMode, string>>(
					new PrintfFormat<FSharpFunc<CriticalSetCalculationMode, string>, Unit, string, string, CriticalSetCalculationMode>("%+A")
				).Invoke(this);

			#region Unions
			
			/// <inheritdoc/>
			public int GetHashCode(System.Collections.IEqualityComparer comparer) {
				// Normal hashes to 0. AnalyzeSetAdditionTime hashes to -1640531527 plus the
				// array's hash under the comparer plus a tag term; with tag 1, (1 << 6) + (1 >> 2)
				// = 64 + 0 = 64.
				if (this is not null) {
					int tag = 0;
					
					if (this is AnalyzeSetAdditionTime) {
						var thisCase = (AnalyzeSetAdditionTime)this;
						tag = 1;
						return -1640531527 + (
							LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
								comparer,
								(thisCase._activityWillBeShifting )
							) + ((tag << 6) + (tag >> 2))
						);
					} else return 0;
				} else return 0;
			}
			/// <summary>
			/// Parameterless hashing delegates to the structural overload with F#'s generic
			/// equality comparer.
			/// </summary>
			public sealed override int GetHashCode() =>
				GetHashCode(LanguagePrimitives.GenericEqualityComparer);
				
			/// <inheritdoc/>
			public bool Equals(
				object obj, System.Collections.IEqualityComparer comparer
			) {
				// Equality is decided by case. Different cases are unequal and two Normal values
				// are equal. Two AnalyzeSetAdditionTime values are equal when their arrays are
				// equal under the given comparer.
				bool
					thisIsAnalyze = (this is AnalyzeSetAdditionTime),
					otherIsAnalyze = (obj is AnalyzeSetAdditionTime);

				if (this is not null) {
					if (obj is CriticalSetCalculationMode that) {
						if (thisIsAnalyze == otherIsAnalyze) {
							if (thisIsAnalyze) {
								AnalyzeSetAdditionTime
									thisCase = (AnalyzeSetAdditionTime)this,
									otherCase = (AnalyzeSetAdditionTime)that;

								return true
								&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(
									comparer,
									thisCase._activityWillBeShifting,
									otherCase._activityWillBeShifting
								)
								;
							} else return true;
						} else return false;
					} else return false;
				} else return obj is null;
			}

			/// <inheritdoc/>
			public bool Equals(CriticalSetCalculationMode? obj) {
				// This typed overload compares the arrays with F#'s ER equality instead of a
				// supplied comparer. A null argument gives false.
				bool
						thisIsAnalyze = (this is AnalyzeSetAdditionTime),
						otherIsAnalyze = (obj is AnalyzeSetAdditionTime);

				if (this is not null) {
					if (obj is not null) {
						if (thisIsAnalyze == otherIsAnalyze) {
							if (thisIsAnalyze) {
								AnalyzeSetAdditionTime
									thisCase = (AnalyzeSetAdditionTime)this,
									otherCase = (AnalyzeSetAdditionTime)obj;

								return true
								&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
									(thisCase._activityWillBeShifting ),
									(otherCase._activityWillBeShifting )
								)
								;
							} else return true;
						} else return false;
					} else return false;
				} else return obj is null;
			}

			/// <summary>
			/// Routes object equality to the typed overload, so any argument that is not a
			/// CriticalSetCalculationMode gives false.
			/// </summary>
			public sealed override bool Equals(object obj) =>
				obj is CriticalSetCalculationMode that && this.Equals(that);
			#endregion
		}

		#endregion

		#region Remaining date windows

		// anchored activity
		[System.Serializable]
		internal sealed class ActivityWindowThunk : FSharpFunc<Unit, (int, int)> {
			/// <summary>
			/// Invoke only reads these captured inputs, except that it may add an entry to the
			/// dictionary.
			/// </summary>
			public int dataDate;
			public int logicalStart;
			public int logicalFinish;
			public ActivityInputs activity;
			public ProcessedCalendar calendar;
			public int remDuration;
			/// <summary>
			/// This dictionary is shared with the caller, and Invoke may add an entry for
			/// activity.id to it.
			/// </summary>
			public Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug;
			public bool isP6Mode;
			public bool hasBackwardImpulse;

			internal ActivityWindowThunk(
				int dataDate,
				int logicalStart, int logicalFinish,
				ActivityInputs activity,
				ProcessedCalendar calendar,
				int remDuration,
				Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug,
				bool isP6Mode, bool hasBackwardImpulse
			) {
				this.dataDate = dataDate;
				this.logicalStart = logicalStart;
				this.logicalFinish = logicalFinish;
				this.activity = activity;
				this.calendar = calendar;
				this.remDuration = remDuration;
				this.trueRemFinishesForActivitiesAffectedByP6Bug = trueRemFinishesForActivitiesAffectedByP6Bug;
				this.isP6Mode = isP6Mode;
				this.hasBackwardImpulse = hasBackwardImpulse;
			}

			/// <summary>
			/// Derives the window in two ways and keeps one of them. One works backward from the
			/// logical finish by remDuration working minutes. The other works forward from the
			/// later of the data date and the logical start.
			/// </summary>
			public override (int, int) Invoke(Unit unitVar) {
				int workingFinish = calendar.ToWorkingTime(logicalFinish);

				// This is Int32.MinValue when the remaining duration does not fit before the
				// logical finish in working time, which forces the forward branch. For example,
				// working finish 500 with remDuration 600 gives MinValue. Working finish 1000 with
				// remDuration 200 gives the real time of working minute 800.
				int finishDerivedStart =
					workingFinish < remDuration ? int.MinValue
					: hasBackwardImpulse ? calendar.ToRealTimeFinish(workingFinish - remDuration)
					: calendar.ToRealTimeStart(workingFinish - remDuration);

				int remStart, remFinish;
				// The forward branch is taken when the logical start is not before the
				// finish-derived start, or when the data date has passed that start. The finish is
				// never earlier than the start.
				if (logicalStart >= finishDerivedStart || dataDate > finishDerivedStart) {
					int workingStart = calendar.ToWorkingTime(System.Math.Max(dataDate, logicalStart));

					// remaining early start
					remStart = hasBackwardImpulse
						? calendar.ToRealTimeFinish(workingStart)
						: calendar.ToRealTimeStart(workingStart);

					// remaining early finish
					remFinish = System.Math.Max(remStart, calendar.ToRealTimeFinish(workingStart + remDuration));

					// When both derivations agree on the start but the forward finish differs from
					// the snapped logical finish, the snapped value is recorded. Dictionary.Add
					// throws if activity.id is already present, so this relies on the caller
					// clearing the dictionary between passes.
					if (logicalStart == finishDerivedStart) {
						int trueFinish = calendar.ShiftToNextStartOrFinish(logicalFinish);
						if (remFinish != trueFinish)
							trueRemFinishesForActivitiesAffectedByP6Bug.Add(activity.id, trueFinish);
					}
				} else {
					// In the finish-anchored branch, the start comes from the logical finish. The
					// finish is the snapped logical finish, but never before that start.
					remStart = finishDerivedStart;
					remFinish = System.Math.Max(finishDerivedStart, calendar.ShiftToNextStartOrFinish(logicalFinish));
				}

				// The window above is still computed first, so a finished activity can add a
				// dictionary entry before its actual dates replace the window. Those dates are
				// capped at the data date. With isP6Mode set, both are floored by the later
				// logical date; otherwise the start is floored by the logical start and the finish
				// by the later logical date. For example, logical dates 100/300, data date 250 and
				// actuals 120/280 give (300, 300) in that mode and (120, 300) otherwise.
				if (activity.isFinished) {
					int cappedStart = System.Math.Min(dataDate, activity.actualStart);
					int cappedFinish = System.Math.Min(dataDate, activity.actualFinish);

					if (isP6Mode) {
						int logicalBound = System.Math.Max(logicalStart, logicalFinish);
						return (
							System.Math.Max(logicalBound, cappedStart),
							System.Math.Max(logicalBound, cappedFinish)
						);
					}

					return (
						System.Math.Max(logicalStart, cappedStart),
						System.Math.Max(System.Math.Max(logicalStart, logicalFinish), cappedFinish)
					);
				}

				return (remStart, remFinish);
			}
		}

		[System.Serializable]
		internal sealed class LogicalWindowThunk : FSharpFunc<Unit, (int, int)> {
			public int dataDate;
			public int logicalStart;
			public int logicalFinish;
			public ActivityInputs activity;
			public ProcessedCalendar calendar;
			public int remDuration;
			public Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug;
			public bool isP6Mode;
			public bool hasBackwardImpulse;

			internal LogicalWindowThunk(
				int dataDate,
				int logicalStart, int logicalFinish,
				ActivityInputs activity,
				ProcessedCalendar calendar,
				int remDuration,
				Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug,
				bool isP6Mode, bool hasBackwardImpulse
			) {
				this.dataDate = dataDate;
				this.logicalStart = logicalStart;
				this.logicalFinish = logicalFinish;
				this.activity = activity;
				this.calendar = calendar;
				this.remDuration = remDuration;
				this.trueRemFinishesForActivitiesAffectedByP6Bug = trueRemFinishesForActivitiesAffectedByP6Bug;
				this.isP6Mode = isP6Mode;
				this.hasBackwardImpulse = hasBackwardImpulse;
			}

			public override (int, int) Invoke(Unit unitVar) {
				// A logical finish above Int32.MinValue means finish-side logic exists. In that
				// case the two-way computation of ActivityWindowThunk is used with the same inputs
				// and dictionary.
				if (logicalFinish > int.MinValue) {
					FSharpFunc<Unit, (int, int)> anchored = new ActivityWindowThunk(
						dataDate, logicalStart, logicalFinish, activity, calendar, remDuration,
						trueRemFinishesForActivitiesAffectedByP6Bug, isP6Mode, hasBackwardImpulse
					);
					return anchored.Invoke(null);
				}

				// open activity
				if (activity.isFinished) {
					// Without finish-side logic, a finished activity keeps its actual dates,
					// capped at the data date and floored by the logical start.
					return (
						System.Math.Max(logicalStart, System.Math.Min(dataDate, activity.actualStart)),
						System.Math.Max(logicalStart, System.Math.Min(dataDate, activity.actualFinish))
					);
				}

				// Otherwise the window runs forward from the later of the data date and the
				// logical start for remDuration working minutes, and the finish is never before
				// the start. The backward impulse selects the finish-side Unsafe conversion for
				// the start.
				int workingStart = calendar.ToWorkingTime(System.Math.Max(dataDate, logicalStart));
				int remStart = hasBackwardImpulse
					? calendar.ToRealTimeFinishUnsafe(workingStart)
					: calendar.ToRealTimeStartUnsafe(workingStart);

				int durationFinish = calendar.ToRealTimeFinish(workingStart + remDuration);
				return (remStart, System.Math.Max(remStart, durationFinish));
			}
		}

		[System.Serializable]
		internal sealed partial class MandatoryFinishWindowThunk : FSharpFunc<Unit, (int, int)> {
			/// <summary>
			/// Captures the inputs for the mandatory-finish window that the forward pass invokes.
			/// Unlike the other windows, it takes no logical dates and no dictionary.
			/// </summary>
			public int dataDate;
			public ActivityInputs activity;
			public Drarotro.ActivityType activityType;
			public ProcessedCalendar calendar;
			public int remDuration;
			public bool hasBackwardImpulse;

			internal MandatoryFinishWindowThunk(
				int dataDate,
				ActivityInputs activity,
				Drarotro.ActivityType activityType,
				ProcessedCalendar calendar,
				int remDuration,
				bool hasBackwardImpulse
			) {
				this.dataDate = dataDate;
				this.activity = activity;
				this.activityType = activityType;
				this.calendar = calendar;
				this.remDuration = remDuration;
				this.hasBackwardImpulse = hasBackwardImpulse;
			}
		}

		#endregion
	}
}
