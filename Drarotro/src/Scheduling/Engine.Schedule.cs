/*
 * Runs one scheduling calculation. schedule and scheduleWithImpulse first pick a forward pass from
 * the calculation mode and the progress-override flag, and that pass fills the forward output.
 * They then call backwardPass, which must come second because every backward step reads
 * forwardOutput. The backward pass walks the topologically sorted activity ids from last to first,
 * stopping at activeActivityOffset, and for each activity either processes it or clears its output
 * according to the sign bit of exists_activityConstraint. ImpulseData carries per-run shift state
 * into both passes, ActShiftingStatus packs three shifting flags into one byte, and
 * BackwardPassTarget says whether the backward pass ends at the project finish or at one activity.
 * The buffers and outputs are passed in by the caller and written in place; nothing is returned.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Core.Operators;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Drarotro.Scheduling {
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class Engine {
        /// <summary>
        /// Runs the backward pass when progress override is off. Mode tag 0 sends each processed
        /// activity to the P6 retained-logic step, and any other tag sends it to the SDA
        /// retained-logic step. Activities are visited in reverse topological order, so each one's
        /// successors are handled before it.
        /// </summary>
        internal static void BackwardPassByMode<T>(ScheduleInputs<T> schedule, ScheduleCalculationBuffers buffers, Engine.ImpulseData impulseData, ForwardPassOutput forwardOutput, BackwardPassOutput output, bool isForwardImpulse, FSharpValueOption<int> targetActivity, Unit unitVar) {
            int firstActive;
            int index;
            // Both branches walk the same index range; only the per-activity processing call
            // differs.
            if (schedule.currentForwardPassMode.Tag == 0) {
                // Starts at the last topological position and walks down to activeActivityOffset
                // inclusive; positions below the offset are never visited. Example: 5 sorted ids
                // with offset 2 visit positions 4, 3 and 2.
                index = (schedule.topoSortedActivityIds.Length - 1);
                firstActive = schedule.activeActivityOffset;
                // Guards the do-while, which would otherwise run once even when the offset is past
                // the last index, as with an empty id array where index starts at -1.
                if (index >= firstActive) {
                    do {
                        ActivityInputs activityInputs = schedule.activities.rawArrayUnsafe[schedule.topoSortedActivityIds[index]];
                        // The mask is int.MinValue, the sign bit. Only an activity with that bit
                        // set is processed; any other activity has its backward output reset by
                        // backwardPassClearActivityOutput.
                        if ((activityInputs.exists_activityConstraint & int.MinValue) != 0) {
                            backwardPassProcessActivityP6RetainedLogic<T>(targetActivity, schedule, forwardOutput, output, activityInputs);
                        } else {
                            backwardPassClearActivityOutput<T>(schedule, activityInputs, output);
                        }
                        // The exit test compares against firstActive - 1, so the loop ends right
                        // after position firstActive has been handled.
                        index = (index - 1);
                    } while (index != firstActive - 1);
                }
            } else {
                index = (schedule.topoSortedActivityIds.Length - 1);
                firstActive = schedule.activeActivityOffset;
                if (index >= firstActive) {
                    do {
                        ActivityInputs activityInputs = schedule.activities.rawArrayUnsafe[schedule.topoSortedActivityIds[index]];
                        if ((activityInputs.exists_activityConstraint & int.MinValue) != 0) {
                            // Unlike the P6 step, the SDA step also receives the buffers, whether
                            // the impulse is Forward, and the pseudo-shifting ALAP set taken from
                            // impulseData.
                            backwardPassProcessActivitySDARetainedLogic<T>(targetActivity, schedule, buffers, isForwardImpulse, impulseData.PseudoShiftingALAPActivities, forwardOutput, output, activityInputs);
                        } else {
                            backwardPassClearActivityOutput<T>(schedule, activityInputs, output);
                        }
                        index = (index - 1);
                    } while (index != firstActive - 1);
                }
            }
        }
        
        /// <summary>
        /// Runs the backward pass over forward results that are already computed. It stamps the
        /// data date, turns the target into an optional activity id, and dispatches either to the
        /// progress-override loop or to BackwardPassByMode. When the target is a single activity,
        /// it then clears the project-finish float flags of all active activities.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
        internal static void backwardPass<T>(Engine.BackwardPassTarget target, ScheduleInputs<T> schedule, ScheduleCalculationBuffers buffers, Engine.Impulse impulse, Engine.ImpulseData impulseData, ForwardPassOutput forwardOutput, BackwardPassOutput output)
        {
            // Records the data date these backward results were computed against.
            output.inputDataDate = schedule.dataDate;
            // Only the Forward impulse sets this; None and every other value give false.
            bool isForwardImpulse=impulse == Engine.Impulse.Forward;
            FSharpValueOption<int> targetActivity;
            // A ProjectFinish target becomes ValueNone and an Activity target carries its id, so
            // NewActivity(7) gives ValueSome 7.
            if (target is Engine.BackwardPassTarget.Activity)
            {
                Engine.BackwardPassTarget.Activity activity = (Engine.BackwardPassTarget.Activity)target;
                targetActivity = FSharpValueOption<int>.NewValueSome(activity.item);
            }
            else
                targetActivity = FSharpValueOption<int>.ValueNone;
            {
                // Progress override takes priority over the mode. When it is set, every processed
                // activity goes to the progress-override step whatever currentForwardPassMode
                // holds, and buffers are not passed.
                if (schedule.useProgressOverride){
                    int index=schedule.topoSortedActivityIds.Length-1;
                    int firstActive=schedule.activeActivityOffset;
                    // Same guard as in BackwardPassByMode: with an empty id array or an offset
                    // past the end, nothing is visited.
                    if(firstActive<=index){
                        do{
                            ActivityInputs activity=schedule.activities.rawArrayUnsafe[schedule.topoSortedActivityIds[index]];
                            // Same sign-bit test as in BackwardPassByMode decides between
                            // processing and clearing.
                            if((activity.exists_activityConstraint&int.MinValue)!=0){
                                backwardPassProcessActivityProgressOverride<T>(targetActivity,schedule,isForwardImpulse,impulseData.PseudoShiftingALAPActivities,forwardOutput,output,activity);
                            }else
                                backwardPassClearActivityOutput<T>(schedule,activity,output);
                            // The exit test offset != index + 1 stops after position
                            // activeActivityOffset, the same range that BackwardPassByMode walks.
                            index=index-1;
                        }while(firstActive!=index+1);
                    }
                }
                else
                    BackwardPassByMode<T>(schedule, buffers, impulseData, forwardOutput, output, isForwardImpulse, targetActivity, null);
            }
            // Only an Activity target reaches the reset below; a ProjectFinish target keeps the
            // float-driven-by-project-finish flags written by the per-activity steps.
            if (target is Engine.BackwardPassTarget.Activity== false)
                return;
            {
                bool[] floatDrivenFlags=output.actTotalFloatDrivenByProjectFinish.rawArrayUnsafe;
                // Runs after all per-activity steps, so with an activity target no active activity
                // reports float driven by the project finish. Example: an array of length 10 with
                // offset 3 is set to false at positions 3 to 9, a count of 7; positions below the
                // offset stay as they were.
                ArrayModule.Fill<bool>(floatDrivenFlags, schedule.activeActivityOffset, floatDrivenFlags.Length - schedule.activeActivityOffset, false);
            }
        }
        
        /// <summary>
        /// Full recalculation without an impulse. The forward pass fills forwardPassOutput and
        /// backwardPass then reads it, so this order must be kept. Impulse.None and the empty
        /// impulse data go to both SDA forward passes and to the backward pass.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        public static void schedule<T>(Engine.BackwardPassTarget backwardPassTarget, ScheduleInputs<T> schedule, ScheduleCalculationBuffers buffers, ForwardPassOutput forwardPassOutput, BackwardPassOutput backwardPassOutput) {
            // Mode tag 1 selects the SDA forward passes, split by useProgressOverride in the same
            // way as backwardPass; any other tag runs the P6 forward pass, which takes no impulse
            // data.
            if (schedule.currentForwardPassMode.Tag != 1) {
                forwardPassP6<T>(false, schedule, forwardPassOutput);
            } else if (schedule.useProgressOverride) {
                forwardPassSDAProgressOverride<T>(false, schedule, forwardPassOutput, Engine.Impulse.None, Engine.ImpulseDataModule.empty);
            } else {
                forwardPassSDARetainedLogic<T>(false, schedule, buffers, forwardPassOutput, Engine.Impulse.None, Engine.ImpulseDataModule.empty);
            }
            // Uses the same forward output that was just filled, together with the same impulse
            // values.
            Drarotro.Scheduling.Engine.backwardPass<T>(backwardPassTarget, schedule, buffers, Engine.Impulse.None, Engine.ImpulseDataModule.empty, forwardPassOutput, backwardPassOutput);
        }
        
        /// <summary>
        /// Same sequence as schedule, but the caller's impulse and impulseData flow into the SDA
        /// forward passes and into backwardPass. There, a Forward impulse and the pseudo-shifting
        /// ALAP set shape the SDA and progress-override backward steps. In P6 mode neither the
        /// forward pass nor the P6 backward step receives them.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
        public static void scheduleWithImpulse<T>(Engine.Impulse impulse, Engine.ImpulseData impulseData, Engine.BackwardPassTarget backwardPassTarget, ScheduleInputs<T> schedule, ScheduleCalculationBuffers buffers, ForwardPassOutput forwardPassOutput, BackwardPassOutput backwardPassOutput) {
            if (schedule.currentForwardPassMode.Tag != 1) {
                forwardPassP6<T>(false, schedule, forwardPassOutput);
            } else if (schedule.useProgressOverride) {
                forwardPassSDAProgressOverride<T>(false, schedule, forwardPassOutput, impulse, impulseData);
            } else {
                forwardPassSDARetainedLogic<T>(false, schedule, buffers, forwardPassOutput, impulse, impulseData);
            }
            Drarotro.Scheduling.Engine.backwardPass<T>(backwardPassTarget, schedule, buffers, impulse, impulseData, forwardPassOutput, backwardPassOutput);
        }

        /// <summary>
        /// Record of per-run impulse state that is passed to both passes. Its three integer
        /// minimums have setters and can be changed in place. Its five collections are exposed
        /// read-only, but each getter returns the stored instance, so their contents can still be
        /// changed through it. The public properties map to differently named backing fields, and
        /// Equals works on the backing fields.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class ImpulseData : IEquatable<ImpulseData>, IStructuralEquatable {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int PotentialShiftingChangeDelay;
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public int StartJumpDelay;
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public int FinishJumpDelay;
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal Dictionary<int, int> RemainingBeforeStallByActivity;
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal UtilFs.Collections.TypedIndexArray<bool> WasPushedOutputFlags;
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal UtilFs.Collections.TypedIndexArray<bool> IsBeingPushedOutputFlags;
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal UtilFs.Collections.TypedIndexArray<ActShiftingStatus> ShiftingOutputStatuses;
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal HashSet<int> PseudoShiftingALAPActivities;
            /// <summary>
            /// Each property's CompilationMapping index is its position among the eight record
            /// fields, 0 to 7, in constructor order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public int minUntilNextPotentialIsShiftingChange {
                [DebuggerNonUserCode]
                get { 
                    return this.PotentialShiftingChangeDelay;
                }
                [DebuggerNonUserCode]
                set { 
                    this .PotentialShiftingChangeDelay = value;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int minUntilNextStartJump {
                [DebuggerNonUserCode]
                get { 
                    return this.StartJumpDelay;
                }
                [DebuggerNonUserCode]
                set { 
                    this .StartJumpDelay = value;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int minUntilNextFinishJump {
                [DebuggerNonUserCode]
                get { 
                    return this.FinishJumpDelay;
                }
                [DebuggerNonUserCode]
                set { 
                    this .FinishJumpDelay = value;
                }
            }
            /// <summary>
            /// Getter only, but it returns the stored dictionary itself, so callers can add, change
            /// or remove entries.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public Dictionary<int, int> actMinRemainingBeforeStall {
                [DebuggerNonUserCode]
                get { 
                    return this.RemainingBeforeStallByActivity;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public UtilFs.Collections.TypedIndexArray<bool> actWasPushedOutput {
                [DebuggerNonUserCode]
                get { 
                    return this.WasPushedOutputFlags;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public UtilFs.Collections.TypedIndexArray<bool> actIsBeingPushedOutput {
                [DebuggerNonUserCode]
                get { 
                    return this.IsBeingPushedOutputFlags;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public UtilFs.Collections.TypedIndexArray<ActShiftingStatus> actIsShiftingOutput {
                [DebuggerNonUserCode]
                get { 
                    return this.ShiftingOutputStatuses;
                }
            }
            /// <summary>
            /// This is the set that the SDA and progress-override backward steps read through
            /// PseudoShiftingALAPActivities.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public HashSet<int> pseudoShiftingALAPActsOutput {
                [DebuggerNonUserCode]
                get { 
                    return this.PseudoShiftingALAPActivities;
                }
            }
            /// <summary>
            /// Stores each argument as given, without null checks. The collections are shared by
            /// reference with the caller, not copied.
            /// </summary>
            public ImpulseData(int minUntilNextPotentialIsShiftingChange, int minUntilNextStartJump, int minUntilNextFinishJump, Dictionary<int, int> actMinRemainingBeforeStall, UtilFs.Collections.TypedIndexArray<bool> actWasPushedOutput, UtilFs.Collections.TypedIndexArray<bool> actIsBeingPushedOutput, UtilFs.Collections.TypedIndexArray<ActShiftingStatus> actIsShiftingOutput, HashSet<int> pseudoShiftingALAPActsOutput) {
                this.PotentialShiftingChangeDelay = minUntilNextPotentialIsShiftingChange;
                this.StartJumpDelay = minUntilNextStartJump;
                this.FinishJumpDelay = minUntilNextFinishJump;
                this.RemainingBeforeStallByActivity = actMinRemainingBeforeStall;
                this.WasPushedOutputFlags = actWasPushedOutput;
                this.IsBeingPushedOutputFlags = actIsBeingPushedOutput;
                this.ShiftingOutputStatuses = actIsShiftingOutput;
                this.PseudoShiftingALAPActivities = pseudoShiftingALAPActsOutput;
            }

            /// <summary>
            /// %+A prints the record structurally, with field names.
            /// </summary>
            public override string ToString() {
                return PrintFormatToString(new PrintfFormat<FSharpFunc<ImpulseData,string>, Unit, string, string, ImpulseData>("%+A"))
            .Invoke(this);
            }

            public int GetHashCode(IEqualityComparer comp) {
                return (this == null) ? 0 : Engine.ComputeImpulseHash(comp, this, null);
            }

            /// <summary>
            /// Uses F#'s generic equality comparer, so it gives the same value as the comparer
            /// overload, which hands the work to Engine.ComputeImpulseHash.
            /// </summary>
            public sealed override int GetHashCode() {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Comparer-aware equality is handed to Engine.ImpulseDataEquals; the typed Equals
            /// below does its own field-by-field check.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                return (this == null) ? obj == null : Engine.ImpulseDataEquals(this, obj, comp, null);
            }

            /// <summary>
            /// Compares fields in declaration order and stops at the first difference: first the
            /// three integers by value, then the five collections with F# generic equality. For
            /// Dictionary and HashSet that falls back to their Equals, which compares references,
            /// so records holding separate collections with equal contents are unequal.
            /// </summary>
            public bool Equals(ImpulseData obj) {
                if (this == null) {
                    return obj == null;
                }
                else if (obj == null) {
                    return false;
                }
                else {
                    if (this.PotentialShiftingChangeDelay == obj.PotentialShiftingChangeDelay) { 
                        if (this.StartJumpDelay == obj.StartJumpDelay) {
                            if (this.FinishJumpDelay == obj.FinishJumpDelay) { 
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Dictionary<int, int>>(this.RemainingBeforeStallByActivity, obj.RemainingBeforeStallByActivity)) {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<bool>>(this.WasPushedOutputFlags, obj.WasPushedOutputFlags)) {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<bool>>(this.IsBeingPushedOutputFlags, obj.IsBeingPushedOutputFlags)) {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<ActShiftingStatus>>(this.ShiftingOutputStatuses, obj.ShiftingOutputStatuses)) {
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<HashSet<int>>(this.PseudoShiftingALAPActivities, obj.PseudoShiftingALAPActivities);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
            }

            /// <summary>
            /// An object that is not an ImpulseData, including null, is unequal; otherwise the
            /// typed Equals decides.
            /// </summary>
            public sealed override bool Equals(object obj) {
                ImpulseData i;
                if ((i = (obj as Drarotro.Scheduling.Engine.ImpulseData)) != null) {
                    return this.Equals(i);
                }
                else {
                    return false;
                }
            }
        }
        /// <summary>
        /// Packs three shifting flags into one byte: 4 for start shifting, 2 for finish shifting
        /// and 1 for logical start shifting. Equality, ordering, hashing and printing all work from
        /// that byte alone.
        /// </summary>
        [Serializable]
        [Struct]
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public readonly struct ActShiftingStatus : IEquatable<ActShiftingStatus>, IStructuralEquatable, IComparable<ActShiftingStatus>, IComparable, IStructuralComparable {
            internal readonly byte StatusFlags;
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public byte payload {
                [DebuggerNonUserCode]
                get { 
                    return this.StatusFlags;
                }
            }

            /// <summary>
            /// Orders by the raw byte and returns -1, 0 or 1. Because start shifting is the highest
            /// bit, any status with it set sorts after any status without it. Example: start plus
            /// logical (5) against finish only (2) gives 1.
            /// </summary>
            public int CompareTo(ActShiftingStatus obj) {
                return (this.StatusFlags > obj.StatusFlags ? 1 : 0) - (this.StatusFlags < obj.StatusFlags ? 1 : 0);
            }

            /// <summary>
            /// Unboxes directly, so a null argument or a value of another type throws instead of
            /// returning a result.
            /// </summary>
            public int CompareTo(object obj) {
                return this.CompareTo((ActShiftingStatus)obj);
            }

            /// <summary>
            /// The result depends only on the two bytes and is the same as
            /// CompareTo(ActShiftingStatus); the cast throws for null or another type.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
                ActShiftingStatus activityShiftingStatus = (ActShiftingStatus)obj;
                return (this.StatusFlags > activityShiftingStatus.StatusFlags ? 1 : 0) - (this.StatusFlags < activityShiftingStatus.StatusFlags ? 1 : 0);
            }

            public int GetHashCode(IEqualityComparer comp) {
                int hash = 0;
                // hash starts at 0, so the shift terms add nothing and the hash is the fixed
                // constant plus the flag byte. Each of the eight possible bytes gets its own hash;
                // flags 5 give -1640531522.
                hash = -1640531527 + (this.StatusFlags + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode() {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for anything that is not an ActShiftingStatus, including null; the
            /// result depends only on the flag byte.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                ActShiftingStatus other;
                if (!(obj is ActShiftingStatus)) {
                    return false;
                }
                else {
                    return (this.StatusFlags == (other = (ActShiftingStatus)obj).StatusFlags);
                }
            }

            /// <summary>
            /// Initializes an instance of the <see cref="T:Drarotro.Scheduling.Engine.ActShiftingStatus"/> structure.
            /// </summary>
            /// <param name="isStartShifting">If set to <c>true</c>, is start shifting.</param>
            /// <param name="isFinishShifting">If set to <c>true</c>, is finish shifting.</param>
            /// <param name="isLogicalStartShifting">If set to <c>true</c>, is logical start shifting.</param>
            public ActShiftingStatus(bool isStartShifting, bool isFinishShifting, bool isLogicalStartShifting) {
                // Example: (true, false, true) gives 4 | 0 | 1 = 5. All false gives 0 and all true
                // gives 7.
                this.StatusFlags = (byte)(((isStartShifting ? 4 : 0) | (isFinishShifting ? 2 : 0)) | (isLogicalStartShifting ? 1 : 0));
            }

            public bool IsStartShifting {
                get { 
                    return (this.StatusFlags & 4) != 0;
                }
            }

            public bool IsFinishShifting {
                get { 
                    return (this.StatusFlags & 2) != 0;
                }
            }

            public bool IsStartOrFinishShifting {
                get { 
                    // Mask 6 covers bits 4 and 2, so this is true when either the start or the
                    // finish is shifting, whatever the logical-start bit holds.
                    return (this.StatusFlags & 6) != 0;
                }
            }

            public bool IsLogicalStartShifting {
                get { 
                    return (this.StatusFlags & 1) != 0;
                }
            }

            public override string ToString() {
                // Prints the three flags from the high bit to the low bit, labelled s, f and ls.
                return PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<bool, bool, bool>>("s = %P(); f = %P(); ls = %P()", new object[] { (this.StatusFlags & 4) != 0, (this.StatusFlags & 2) != 0, (this.StatusFlags & 1) != 0 }, null));
            }

            /// <summary>Tests if this ActShiftingStatus is equivalent to another ActShiftingStatus.</summary>
            /// <param name="obj">The other ActShiftingStatus.</param>
            /// <returns>True if the objects are equivalent, false if they are not.</returns>
            public bool Equals(ActShiftingStatus obj) {
                return (this.StatusFlags == obj.StatusFlags);
            }

            /// <summary>Tests if a general object is equivalent to this ActShiftingStatus.</summary>
            /// <param name="obj">The other object.</param>
            /// <returns>True if the objects are equivalent, false if they are not.</returns>
            public override bool Equals(object obj) {
                if (obj is ActShiftingStatus i) {
                    return (this.StatusFlags == i.StatusFlags);
                }
                else {
                    return false;
                }
            }
        }
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [RequireQualifiedAccess]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract partial class BackwardPassTarget : IEquatable<BackwardPassTarget>, IStructuralEquatable, IComparable<BackwardPassTarget>, IComparable, IStructuralComparable {
            /// <summary>
            /// Two cases: ProjectFinish, tag 0, and Activity, tag 1, which carries an activity id.
            /// Every ProjectFinish access returns this one stored instance, so all ProjectFinish
            /// values are the same object.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal static readonly BackwardPassTarget _unique_ProjectFinish = new BackwardPassTarget._ProjectFinish();

            /// <summary>
            /// The internal constructor keeps code outside the assembly from deriving further
            /// cases.
            /// </summary>
            [DebuggerNonUserCode]
            internal BackwardPassTarget() {
            }

            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static BackwardPassTarget ProjectFinish {
                [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                get { 
                    return BackwardPassTarget._unique_ProjectFinish;
                }
            }

            /// <summary>Returns true if backwardPassTarget is ProjectFinish</summary>
            /// <returns>True if the backwardPassTarget is ProjectFinish, otherwise false</returns>
            [DebuggerNonUserCode]
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public bool IsProjectFinish {
                [DebuggerNonUserCode]
                get { 
                    return this is BackwardPassTarget._ProjectFinish;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static BackwardPassTarget NewActivity(int item) {
                return new BackwardPassTarget.Activity(item);
            }

            /// <summary>Returns true if backwardPassTarget is Activity</summary>
            /// <returns>True if the backwardPassTarget is Activity, otherwise false</returns>
            [DebuggerNonUserCode]
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public bool IsActivity {
                [DebuggerNonUserCode]
                get { 
                    return this is BackwardPassTarget.Activity;
                }
            }

            /// <summary>Tag for backwardPassTarget</summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public int Tag {
                [DebuggerNonUserCode]
                get { 
                    // The tag drives CompareTo: ProjectFinish is 0 and Activity is 1.
                    if (this is BackwardPassTarget.Activity) {
                        return 1;
                    }
                    else {
                        return 0;
                    }
                }
            }
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay() {
                return PrintFormatToString(new PrintfFormat<FSharpFunc<BackwardPassTarget, string>, Unit, string, string, string>("%+0.8A"))
            .Invoke(this);
            }

            public override string ToString() {
                return PrintFormatToString(new PrintfFormat<FSharpFunc<BackwardPassTarget, string>, Unit, string, string, BackwardPassTarget>("%+A"))
            .Invoke(this);
            }

            /// <summary>
            /// Null sorts before any target. Otherwise the tags decide, so ProjectFinish sorts
            /// before every Activity, and two Activity targets compare by id, returning -1, 0 or 1.
            /// Example: Activity 3 against Activity 9 gives -1, and ProjectFinish against Activity
            /// 3 gives 0 - 1 = -1.
            /// </summary>
            public int CompareTo(BackwardPassTarget obj) {
                if (this == null) {
                    return (obj == null) ? 0 : -1;
                }
                else {
                    if (obj == null) {
                        return 1;
                    }
                    int tag = this.Tag;
                    int otherTag = obj.Tag;
                    if (tag == otherTag) {
                        if (this is BackwardPassTarget.Activity) {
                            BackwardPassTarget.Activity activity = (BackwardPassTarget.Activity)this;
                            BackwardPassTarget.Activity otherActivity = (BackwardPassTarget.Activity)obj;
                            return (activity.item > otherActivity.item ? 1 : 0) - (activity.item < otherActivity.item ? 1 : 0);
                        }
                        return 0;
                    }
                    return tag - otherTag;
                }
            }

            public int CompareTo(object obj) {
                return this.CompareTo((BackwardPassTarget)obj);
            }

            /// <summary>
            /// Same ordering as the typed CompareTo, with obj cast to BackwardPassTarget. A
            /// non-null obj of another type throws at the cast, and the comparer has no effect on
            /// the result.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
                if (this == null) {
                    return ((BackwardPassTarget)obj == null) ? 0 : -1;
                }
                else {
                    if ((BackwardPassTarget)obj == null) {
                        return 1;
                    }
                    int tag = this.Tag;
                    int otherTag = ((BackwardPassTarget)obj).Tag;
                    if (tag == otherTag) {
                        if (this is BackwardPassTarget.Activity) {
                            BackwardPassTarget.Activity activity = (BackwardPassTarget.Activity)this;
                            BackwardPassTarget.Activity otherActivity = (BackwardPassTarget.Activity)obj;
                            return (activity.item > otherActivity.item ? 1 : 0) - (activity.item < otherActivity.item ? 1 : 0);
                        }
                        return 0;
                    }
                    return tag - otherTag;
                }
            }

            public int GetHashCode(IEqualityComparer comp) {
                if (this == null) {
                    return 0;
                }
                // hashValue starts at 1, so the shift terms add (1 << 6) + (1 >> 2) = 64, and an
                // Activity hashes to the constant plus 64 plus its id; id 10 gives -1640531453.
                int hashValue = 0;
                if (this is BackwardPassTarget.Activity) {
                    BackwardPassTarget.Activity activity = (BackwardPassTarget.Activity)this;
                    hashValue = 1;
                    hashValue = -1640531527 + (activity.item + ((hashValue << 6) + (hashValue >> 2)));
                    return hashValue;
                }
                // Only ProjectFinish gets here, so it always hashes to 0.
                BackwardPassTarget backwardPassTarget = this;
                return (backwardPassTarget is BackwardPassTarget.Activity) ? 1 : 0;
            }

            public sealed override int GetHashCode() {
                // Uses F#'s generic equality comparer, so it gives the same value as the comparer
                // overload.
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
        }
    }
}
