/*
 * Declares six cases of the Msg union as subclasses of Msg, each passing a fixed tag (4 to 9) to
 * the base constructor and keeping its payload in internal readonly fields exposed by read-only
 * Item properties. Msg's GetHashCode switches on these tags to cast back to the matching class,
 * and Msg's Equals compares every instance field by reflection, so each field declared here counts
 * toward equality.
 */
using System;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Program
    {
        public partial class Msg
        {
            [Serializable]
            public class DatasetManagement : Msg
            {
                internal readonly Da.DatasetManagement.Msg item;
                /// <summary>
                /// Tag 4 must stay in step with case 4 of GetHashCode, which casts to this class;
                /// the nested message is hashed with the same comparer.
                /// </summary>
                internal DatasetManagement(Da.DatasetManagement.Msg item) : base(4) { this.item = item; }
                public Da.DatasetManagement.Msg Item => item;
            }

            [Serializable]
            public class DatasetInitialized : Msg
            {
                internal readonly TimeSpan item1;
                internal readonly Guid item2;
                internal readonly string item3;
                internal readonly DelayCalculation.ScheduleInputsOutputsCache item4;
                internal readonly DelayCalculation.PartitionedDataset item5;

                /// <summary>
                /// Tag 5; the constructor is internal, so only this assembly builds the message,
                /// and GetHashCode mixes the five fields from item5 back to item1.
                /// </summary>
                internal DatasetInitialized(TimeSpan item1, Guid item2, string item3, DelayCalculation.ScheduleInputsOutputsCache item4, DelayCalculation.PartitionedDataset item5) : base(5)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                    this.item3 = item3;
                    this.item4 = item4;
                    this.item5 = item5;
                }

                public TimeSpan Item1 => item1;
                public Guid Item2 => item2;
                public string Item3 => item3;
                public DelayCalculation.ScheduleInputsOutputsCache Item4 => item4;
                public DelayCalculation.PartitionedDataset Item5 => item5;
            }

            [Serializable]
            public class CancelDatasetProcessing : Msg
            {
                internal readonly Program.RestorationStep item;
                /// <summary>
                /// Tag 6; the payload is the same RestorationStep a Processing modal holds.
                /// </summary>
                internal CancelDatasetProcessing(Program.RestorationStep item) : base(6) { this.item = item; }
                public Program.RestorationStep Item => item;
            }

            [Serializable]
            public class SelectTimelineNode : Msg
            {
                internal readonly FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>> item;
                /// <summary>
                /// Tag 7; ValueNone is a valid payload, and inside a selection the instant is
                /// itself optional while the node index is a plain int.
                /// </summary>
                internal SelectTimelineNode(FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>> item) : base(7) { this.item = item; }
                public FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>> Item => item;
            }

            [Serializable]
            public class SelectActivity : Msg
            {
                internal readonly Da.Shared.SelectActivityArgs item;
                /// <summary>
                /// Tag 8; the args are hashed through F# generic hashing with the caller's
                /// comparer.
                /// </summary>
                internal SelectActivity(Da.Shared.SelectActivityArgs item) : base(8) { this.item = item; }
                public Da.Shared.SelectActivityArgs Item => item;
            }

            [Serializable]
            public class FindActivity : Msg
            {
                internal readonly Da.Shared.FindActivityArgs item;
                /// <summary>
                /// Tag 9; hashed like SelectActivity, through generic hashing.
                /// </summary>
                internal FindActivity(Da.Shared.FindActivityArgs item) : base(9) { this.item = item; }
                public Da.Shared.FindActivityArgs Item => item;
            }
        }
    }
}
