/*
 * Reports export progress and outcome to a WPF view and runs the background work that filters,
 * sorts and groups schedule activities for the timeline chart. ExportVM raises PropertyChanged
 * through its event `_propertyChanged` whenever its result properties change; StartExport and StopExport
 * bracket one export, and SetResult turns its outcome into a user-facing message. StructureRequest
 * and StructureUpdate are immutable values with F#-style structural equality and hashing.
 * StructureProcessor takes requests through a channel into a background task after
 * StartProcessingRequests. Its filter helpers all write into one shared per-activity buffer and
 * return a byte view of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Types;
using Drarotro.Scheduling;
using static Drarotro.Scheduling.Calendars;
using UtilFs.Collections;
using static Da.DelayCalculation;
using static Da.Simulation;

namespace Da
{
	public static partial class Gantt
	{
		public partial class ExportVM : INotifyPropertyChanged
		{
			public string ResultMessage
			{
				get { return _resultMessage; }
				// Every assignment raises PropertyChanged, even when the new text equals the old
				// one.
				set
				{
					_resultMessage = value;
					_propertyChanged?.Invoke(this, new PropertyChangedEventArgs("ResultMessage"));
				}
			}

			public bool ResultMessageIsError
			{
				get { return _resultMessageIsError; }
				set
				{
					_resultMessageIsError = value;
					_propertyChanged?.Invoke(this, new PropertyChangedEventArgs("ResultMessageIsError"));
				}
			}

			/// <summary>
			/// Resets the message to the no-result state: empty text, not flagged as an error.
			/// </summary>
			public void ClearResult()
			{
				ResultMessage = "";
				ResultMessageIsError = false;
			}

			/// <summary>
			/// Only a Complete outcome yields a message: ValueNone means success, and ValueSome
			/// maps the ExportError case to a fixed message. Any other Cancellable case clears the
			/// result instead, so a cancelled export shows no message.
			/// </summary>
			public void SetResult(Cancellable<FSharpValueOption<ExportError>> result)
			{
				if (result is Cancellable<FSharpValueOption<ExportError>>.Complete complete)
				{
					if (complete.Item.IsNone)
					{
						ResultMessage = "Schedule(s) successfully exported.";
						ResultMessageIsError = false;
						return;
					}

					// The cases are tested in order, and anything unmatched falls through to the
					// generic message.
					ExportError err = complete.Item.Value;
					string errorMessage;
					if (err.IsCouldNotCreateDirectory)
					{
						errorMessage = "Export failed: the output directory could not be created; please try creating the directory manually.";
					}
					else if (err.IsDirectoryOverwriteScanFailed)
					{
						errorMessage = "Export failed: an error occurred when attempting to scan the output directory for pre-existing files.";
					}
					else if (err is ExportError.ScheduleExportFailed scheduleExportFailed)
					{
						// The nested schedule error picks a more specific message; unknown inner
						// cases also get the generic text.
						var schedErr = scheduleExportFailed.Item;
						if (schedErr.IsInputFileNotFound)
						{
							errorMessage = "Export failed: one or more of the original .xer files could not be found (have they been moved since opening the dataset?)";
						}
						else if (schedErr.IsInputFileOpenUnknown)
						{
							errorMessage = "Export failed: one or more of the original .xer files could not be opened";
						}
						else if (schedErr.IsOutputFileCreateUnknown)
						{
							errorMessage = "Export failed: one or more of the exported files could not be created (is the export directory protected?)";
						}
						else if (schedErr.IsInvalidHeaderLine)
						{
							errorMessage = "Export failed: one or more of the original .xer files has an invalid format";
						}
						else
						{
							errorMessage = "The export failed; please contact Belrovel.";
						}
					}
					else
					{
						errorMessage = "The export failed; please contact Belrovel.";
					}
					ResultMessage = errorMessage;
					ResultMessageIsError = true;
				}
				else
				{
					ClearResult();
				}
			}

			/// <summary>
			/// Clears any earlier message first, so the previous run's outcome does not stay
			/// visible during a new export.
			/// </summary>
			public void StartExport()
			{
				ClearResult();
				PercentComplete = 0;
				IsExporting = true;
			}

			/// <summary>
			/// Progress and the exporting flag are reset before the result is set, so listeners see
			/// the export as ended when the message arrives.
			/// </summary>
			public void StopExport(Cancellable<FSharpValueOption<ExportError>> result)
			{
				PercentComplete = 0;
				IsExporting = false;
				SetResult(result);
			}

			/// INotifyPropertyChanged Event.
			event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
			{
				add { _propertyChanged += value; }
				remove { _propertyChanged -= value; }
			}
		}


		/// <summary>
		/// One filter/group/sort request for a dataset and simulation. All four fields take part in
		/// equality, so two requests that differ only in updateImmediately are unequal.
		/// </summary>
		public sealed class StructureRequest : IEquatable<StructureRequest>, IStructuralEquatable
		{
			public StructureRequest(bool updateImmediately, PartitionedDataset dataset, SimulationPtr simPtr, FilterGroupSortOptions options)
			{
				this.updateImmediately = updateImmediately;
				this.dataset = dataset;
				this.simPtr = simPtr;
				this.options = options;
			}

			public bool updateImmediately { get; }
			public PartitionedDataset dataset { get; }
			public SimulationPtr simPtr { get; }
			public FilterGroupSortOptions options { get; }

			public override string ToString()
			{
				return ExtraTopLevelOperators.PrintFormatToString(
					new PrintfFormat<FSharpFunc<StructureRequest, string>, Unit, string, string, StructureRequest>("%+A")).Invoke(this);
			}

			/// <summary>
			/// Folds the fields in the order options, simPtr, dataset, updateImmediately. Each step
			/// adds the field hash and the shifted running hash to a fixed constant, so the result
			/// depends on field order, and a false flag still changes the hash because the constant
			/// is added again.
			/// </summary>
			public int GetHashCode(IEqualityComparer comp)
			{
				int hash = 0;
				hash = -1640531527 + (options.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
				hash = -1640531527 + (simPtr.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
				hash = -1640531527 + (dataset.GetHashCode() + ((hash << 6) + (hash >> 2)));
				hash = -1640531527 + ((updateImmediately ? 1 : 0) + ((hash << 6) + (hash >> 2)));
				return hash;
			}

			public override int GetHashCode()
			{
				return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
			}

			/// <summary>
			/// Compares fields with the supplied comparer, for structural comparison from F# code;
			/// a non-StructureRequest object gives false.
			/// </summary>
			public bool Equals(object obj, IEqualityComparer comp)
			{
				return obj is StructureRequest other
					&& updateImmediately == other.updateImmediately
					&& dataset.Equals(other.dataset)
					&& simPtr.Equals(other.simPtr, comp)
					&& options.Equals(other.options, comp);
			}

			/// <summary>
			/// Unlike the comparer overload, this compares the fields with their own Equals; a null
			/// argument gives false.
			/// </summary>
			public bool Equals(StructureRequest obj)
			{
				return obj != null
					&& updateImmediately == obj.updateImmediately
					&& dataset.Equals(obj.dataset)
					&& simPtr.Equals(obj.simPtr)
					&& options.Equals(obj.options);
			}

			public override bool Equals(object obj)
			{
				return obj is StructureRequest other && Equals(other);
			}
		}


		/// <summary>
		/// Pairs a request with the encoding computed for it, so a receiver can tell which request
		/// an encoding answers.
		/// </summary>
		public readonly struct StructureUpdate : IEquatable<StructureUpdate>, IStructuralEquatable
		{
			public StructureUpdate(StructureRequest request, List<int> encoding)
			{
				this.request = request;
				this.encoding = encoding;
			}

			public StructureRequest request { get; }
			public List<int> encoding { get; }

			public override string ToString()
			{
				return ExtraTopLevelOperators.PrintFormatToString(
					new PrintfFormat<FSharpFunc<StructureUpdate, string>, Unit, string, string, StructureUpdate>("%+A")).Invoke(this);
			}

			/// <summary>
			/// Hashes the encoding first and then the request, mixing them the same way as
			/// StructureRequest.
			/// </summary>
			public int GetHashCode(IEqualityComparer comp)
			{
				int hash = 0;
				hash = -1640531527 + (LanguagePrimitives.GenericHashWithComparer(comp, encoding) + ((hash << 6) + (hash >> 2)));
				hash = -1640531527 + (request.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
				return hash;
			}

			public override int GetHashCode()
			{
				return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
			}

			public bool Equals(object obj, IEqualityComparer comp)
			{
				return obj is StructureUpdate other
					&& request.Equals(other.request, comp)
					&& LanguagePrimitives.GenericEqualityWithComparer(comp, encoding, other.encoding);
			}

			public bool Equals(StructureUpdate obj)
			{
				return request.Equals(obj.request)
					&& LanguagePrimitives.GenericEqualityER(encoding, obj.encoding);
			}

			public override bool Equals(object obj)
			{
				return obj is StructureUpdate other && Equals(other);
			}
		}


		public partial class StructureProcessor : IDisposable
		{
			// cached per-instance state

			internal GanttWbsActivityUnificationTree wbsUnificationTree;
			internal UnifiedSchedule<ProcessedCalendar> unifiedSchedule;
			internal ScheduleInputsOutputsCache inputsOutputsCache;
			internal FSharpFunc<Unit, Unit> dispatchStructureUpdate;
			internal Channel<StructureRequest> latestRequestChannel;
			internal bool isProcessing;
			internal bool isStopping;
			internal CancellationTokenSource cts;
			internal Task processingTask;
			internal FSharpValueOption<Tuple<StructureUpdate, long>> pendingUpdate;

			internal bool[] isBufferReserved;
			internal List<int>[] encodingBuffers;
			internal Stack<(int, int, byte)> depthFirstStack;
			internal int[] indexSortBuffer;
			internal int[] intSortBuffer;
			internal string[] stringSortBuffer;
			internal bool[] boolFilterBuffer;
			internal byte[] byteFilterMergeBuffer;
			internal Timer updateTimer;

			/// <summary>
			/// Starts the single background loop; a second call, or a call while a stop is pending,
			/// throws instead of starting another loop.
			/// </summary>
			public void StartProcessingRequests()
			{
				// ensure StartProcessingRequests called only once per instance
				if (isProcessing) throw new Exception("requests are already being processed");
				if (isStopping) throw new Exception("can't call StartProcessingRequests while StopProcessingRequestsAndClearQueue is pending");
				isProcessing = true;

				// The token source is created before the task starts, so the loop always has a
				// token to observe.
				cts = new CancellationTokenSource();
				processingTask = Task.Run(ProcessRequestsAsync);
			}

			/// <summary>
			/// Requests may only be queued while processing is running and no stop is pending. A
			/// false return from TryWrite is treated as an error, not as back-pressure.
			/// </summary>
			public void SubmitRequest(StructureRequest request)
			{
				if (!isProcessing) throw new Exception("call StartProcessingRequests before SubmitRequest");
				if (isStopping) throw new Exception("can't call SubmitRequest while StopProcessingRequestsAndClearQueue is pending");
				if (!latestRequestChannel.Writer.TryWrite(request)) throw new Exception("should never fail to write a request to channel");
			}

			void IDisposable.Dispose()
			{
				updateTimer.Dispose();
			}

			/// <summary>
			/// Stops the timer first so each arming fires at most once. Errors from Change, such as
			/// on a timer that is already disposed, are ignored, so the dispatch still runs.
			/// </summary>
			internal void updateTimerTick(object timer)
			{
				try
				{
					((Timer)timer).Change(Timeout.Infinite, Timeout.Infinite);
				}
				catch (Exception)
				{
				}
				// Invokes the F# unit-taking callback; null is how the unit argument is passed
				// from C#.
				dispatchStructureUpdate.Invoke(null);
			}

			/// <summary>
			/// Marks an activity when its start or finish is weakly critical in the backward pass
			/// and it is computable. All filters share boolFilterBuffer, so each call overwrites
			/// the previous result; read the returned span before calling another filter.
			/// </summary>
			internal ReadOnlySpan<byte> filterDrivingPath<T>(ScheduleInputs<T> scheduleInputs, BackwardPassOutput backwardPass)
			{
				var actStartIsWeaklyCritical = backwardPass.actStartIsWeaklyCritical;
				var actFinishIsWeaklyCritical = backwardPass.actFinishIsWeaklyCritical;
				var activities = scheduleInputs.activities;
				for (int actIdx = 0; actIdx < boolFilterBuffer.Length; actIdx++)
				{
					boolFilterBuffer[actIdx] =
						(actStartIsWeaklyCritical.rawArrayUnsafe[actIdx]
						 || actFinishIsWeaklyCritical.rawArrayUnsafe[actIdx]) &&
						activities.rawArrayUnsafe[actIdx].isComputableActivity;
				}
				// Reinterprets the bools as bytes without copying; each byte is 1 for a selected
				// activity and 0 otherwise.
				return MemoryMarshal.Cast<bool, byte>(boolFilterBuffer.AsSpan());
			}

			/// <summary>
			/// The buffer is cleared first so activities outside the set read as false. An index at
			/// or above the buffer length throws.
			/// </summary>
			internal ReadOnlySpan<byte> filterFromActivitySet(HashSet<int> set)
			{
				Array.Clear(boolFilterBuffer);
				foreach (int actIdx in set)
				{
					boolFilterBuffer[actIdx] = true;
				}
				return MemoryMarshal.Cast<bool, byte>(boolFilterBuffer.AsSpan());
			}

			internal ReadOnlySpan<byte> filterFromActivityArray(TypedIndexArray<bool> isSelected)
			{
				// Copies exactly buffer-length entries, so the source array must be at least as
				// long as the activity count.
				Array.Copy(isSelected.rawArrayUnsafe, boolFilterBuffer, boolFilterBuffer.Length);
				return MemoryMarshal.Cast<bool, byte>(boolFilterBuffer.AsSpan());
			}

			/// <summary>
			/// Uses the smaller of start and finish total float: an activity is critical when that
			/// float is zero or negative, for example min(3, 0) = 0.
			/// </summary>
			internal ReadOnlySpan<byte> filterCritical<T>(ScheduleInputs<T> scheduleInputs, BackwardPassOutput backwardPass)
			{
				var actStartTotalFloats = backwardPass.actStartTotalFloats;
				var actFinishTotalFloats = backwardPass.actFinishTotalFloats;
				var activities = scheduleInputs.activities;
				for (int actIdx = 0; actIdx < boolFilterBuffer.Length; actIdx++)
				{
					boolFilterBuffer[actIdx] =
						Math.Min(actStartTotalFloats.rawArrayUnsafe[actIdx], actFinishTotalFloats.rawArrayUnsafe[actIdx]) <= 0 &&
						activities.rawArrayUnsafe[actIdx].isComputableActivity;
				}
				return MemoryMarshal.Cast<bool, byte>(boolFilterBuffer.AsSpan());
			}

			/// <summary>
			/// Selects computable activities with float in (0, maxNearCriticalFloat]. With a
			/// maximum of 10, a float of 5 is selected, while 0 (critical) and 11 (non-critical)
			/// are not.
			/// </summary>
			internal ReadOnlySpan<byte> filterNearCritical<T>(ScheduleInputs<T> scheduleInputs, int maxNearCriticalFloat, BackwardPassOutput backwardPass)
			{
				var actStartTotalFloats = backwardPass.actStartTotalFloats;
				var actFinishTotalFloats = backwardPass.actFinishTotalFloats;
				var activities = scheduleInputs.activities;
				for (int actIdx = 0; actIdx < boolFilterBuffer.Length; actIdx++)
				{
					int totalFloat = Math.Min(actStartTotalFloats.rawArrayUnsafe[actIdx], actFinishTotalFloats.rawArrayUnsafe[actIdx]);
					boolFilterBuffer[actIdx] =
						0 < totalFloat && totalFloat <= maxNearCriticalFloat &&
						activities.rawArrayUnsafe[actIdx].isComputableActivity;
				}
				return MemoryMarshal.Cast<bool, byte>(boolFilterBuffer.AsSpan());
			}

			/// <summary>
			/// Selects floats above maxNearCriticalFloat. With a non-negative maximum, the
			/// critical, near-critical and non-critical filters split the computable activities
			/// with no overlap.
			/// </summary>
			internal ReadOnlySpan<byte> filterNonCritical<T>(ScheduleInputs<T> scheduleInputs, int maxNearCriticalFloat, BackwardPassOutput backwardPass)
			{
				var actStartTotalFloats = backwardPass.actStartTotalFloats;
				var actFinishTotalFloats = backwardPass.actFinishTotalFloats;
				var activities = scheduleInputs.activities;
				for (int actIdx = 0; actIdx < boolFilterBuffer.Length; actIdx++)
				{
					int totalFloat = Math.Min(actStartTotalFloats.rawArrayUnsafe[actIdx], actFinishTotalFloats.rawArrayUnsafe[actIdx]);
					boolFilterBuffer[actIdx] =
						maxNearCriticalFloat < totalFloat &&
						activities.rawArrayUnsafe[actIdx].isComputableActivity;
				}
				return MemoryMarshal.Cast<bool, byte>(boolFilterBuffer.AsSpan());
			}

			/// <summary>
			/// int.MaxValue in actualStart marks an activity with no actual start, so unstarted
			/// means that sentinel is still present.
			/// </summary>
			internal ReadOnlySpan<byte> filterUnstarted<T>(ScheduleInputs<T> scheduleInputs, ForwardPassOutput forwardPass)
			{
				var activities = scheduleInputs.activities;
				for (int actIdx = 0; actIdx < boolFilterBuffer.Length; actIdx++)
				{
					var act = activities.rawArrayUnsafe[actIdx];
					boolFilterBuffer[actIdx] =
						act.actualStart == int.MaxValue &&
						act.isComputableActivity;
				}
				return MemoryMarshal.Cast<bool, byte>(boolFilterBuffer.AsSpan());
			}

			/// <summary>
			/// In progress means an actual start is recorded and the finish still holds the
			/// int.MaxValue sentinel.
			/// </summary>
			internal ReadOnlySpan<byte> filterInProgress<T>(ScheduleInputs<T> scheduleInputs, ForwardPassOutput forwardPass)
			{
				var activities = scheduleInputs.activities;
				for (int actIdx = 0; actIdx < boolFilterBuffer.Length; actIdx++)
				{
					var act = activities.rawArrayUnsafe[actIdx];
					boolFilterBuffer[actIdx] =
						act.actualStart < int.MaxValue &&
						act.actualFinish == int.MaxValue &&
						act.isComputableActivity;
				}
				return MemoryMarshal.Cast<bool, byte>(boolFilterBuffer.AsSpan());
			}

			/// <summary>
			/// Complete depends only on a recorded actual finish; the actual start is not checked.
			/// </summary>
			internal ReadOnlySpan<byte> filterComplete<T>(ScheduleInputs<T> scheduleInputs, ForwardPassOutput forwardPass)
			{
				var activities = scheduleInputs.activities;
				for (int actIdx = 0; actIdx < boolFilterBuffer.Length; actIdx++)
				{
					var act = activities.rawArrayUnsafe[actIdx];
					boolFilterBuffer[actIdx] =
						act.actualFinish < int.MaxValue &&
						act.isComputableActivity;
				}
				return MemoryMarshal.Cast<bool, byte>(boolFilterBuffer.AsSpan());
			}
		}
	}
}
