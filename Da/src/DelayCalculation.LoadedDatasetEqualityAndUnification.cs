/*
 * Provides structural hashing and equality for LoadedDataset, along with the helpers that unify
 * computes with. unifyWbsNode walks one snapshot's WBS tree from a root and gives each node a
 * global id keyed by its full code. unifyActivity is called once per activity, in order, and hands
 * out consecutive activity ids and blocks of relationship ids. It defers predecessors that have no
 * id yet. externalRelationshipWithDrivingDate turns an external relationship's dates into minutes
 * from the base date.
 */
namespace Da {
  using Microsoft.FSharp.Core;
  using System;
  using System.Collections.Generic;
  using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class DelayCalculation {
    /// <summary>
    /// Folds ten fields into one int in a fixed order, loadingTime first and snapshots last. Each
    /// step adds the field's hash and the shifted previous value to the same constant. Reordering
    /// the steps changes every hash value. Starting from hash 0, the first step is just the
    /// constant plus the hash of loadingTime.
    /// </summary>
    internal static int loadedDatasetHash(System.Collections.IEqualityComparer comp, global::Da.DelayCalculation.LoadedDataset @this, Unit unitVar) {
      var hash = 0;
      hash = -1640531527 + (GenericHashWithComparerIntrinsic<TimeSpan>(comp, @this.loadingTime) + ((hash << 6) + (hash >> 2)));
      var seed = -1640531527;
      var text = @this.name;
      int textHash;
      // A null name hashes to 0 instead of throwing.
      if (text == null) {
        textHash = 0;
      }
      else {
        // The name is hashed with string.GetHashCode rather than comp. On .NET Core that value is
        // randomized per process, so hashes are not stable across runs.
        textHash = text.GetHashCode();
      }
      hash = seed + (textHash + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (GenericHashWithComparerIntrinsic<DateTime>(comp, @this.baseDate) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.alignActivities ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (GenericHashWithComparerIntrinsic<(int, int)[]>(comp, @this.unalignedCounts) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (GenericHashWithComparerIntrinsic<(int, int)[]>(comp, @this.resourceDependentCounts) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<Drarotro.Schedule>>(comp, @this.schedules) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<Guid>>(comp, @this.snapshotIds) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<Types.ProjectInfoSDA>>(comp, @this.snapshotInfos) + ((hash << 6) + (hash >> 2)));
      return -1640531527 + (GenericHashWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<DelayCalculation.SnapshotToLoad>>(comp, @this.snapshots) + ((hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Checks the same fields that loadedDatasetHash mixes, so equal datasets get equal hashes. The
    /// collections are compared first, and the first mismatch returns false.
    /// </summary>
    internal static bool loadedDatasetEqualsWithComparer(global::Da.DelayCalculation.LoadedDataset @this, global::Da.DelayCalculation.LoadedDataset that, System.Collections.IEqualityComparer comp, Unit unitVar) {
      if (GenericEqualityWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<DelayCalculation.SnapshotToLoad>>(comp, @this.snapshots, that.snapshots) && GenericEqualityWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<Types.ProjectInfoSDA>>(comp, @this.snapshotInfos, that.snapshotInfos)) {
        if (GenericEqualityWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<Guid>>(comp, @this.snapshotIds, that.snapshotIds)) {
          if (GenericEqualityWithComparerIntrinsic<UtilFs.Collections.TypedIndexArray<Drarotro.Schedule>>(comp, @this.schedules, that.schedules)) {
            if (GenericEqualityWithComparerIntrinsic<(int, int)[]>(comp, @this.resourceDependentCounts, that.resourceDependentCounts)) {
              if (GenericEqualityWithComparerIntrinsic<(int, int)[]>(comp, @this.unalignedCounts, that.unalignedCounts)) {
                if (@this.alignActivities == that.alignActivities) {
                  // DateTime.Equals compares ticks only, so two dates that differ only in Kind
                  // count as equal.
                  if (DateTime.Equals(@this.baseDate, that.baseDate)) {
                    // The name is compared ordinally with string.Equals and does not use comp. Two
                    // null names are equal.
                    if (string.Equals(@this.name, that.name)) {
                      return GenericEqualityWithComparerIntrinsic<TimeSpan>(comp, @this.loadingTime, that.loadingTime);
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

      return false;
    }

    /// <summary>
    /// Uses the same field order and short-circuiting as loadedDatasetEqualsWithComparer, but with
    /// F#'s equivalence-relation generic equality and no comparer.
    /// </summary>
    internal static bool loadedDatasetEquals(global::Da.DelayCalculation.LoadedDataset @this, global::Da.DelayCalculation.LoadedDataset that, Unit unitVar) {
      if (GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<DelayCalculation.SnapshotToLoad>>(@this.snapshots, that.snapshots)) {
        if (GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<Types.ProjectInfoSDA>>(@this.snapshotInfos, that.snapshotInfos)) {
          if (GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<Guid>>(@this.snapshotIds, that.snapshotIds)) {
            if (GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<Drarotro.Schedule>>(@this.schedules, that.schedules)) {
              if (GenericEqualityERIntrinsic<(int, int)[]>(@this.resourceDependentCounts, that.resourceDependentCounts)) {
                if (GenericEqualityERIntrinsic<(int, int)[]>(@this.unalignedCounts, that.unalignedCounts)) {
                  if (@this.alignActivities == that.alignActivities) {
                    if (DateTime.Equals(@this.baseDate, that.baseDate)) {
                      if (string.Equals(@this.name, that.name)) {
                        return GenericEqualityERIntrinsic<TimeSpan>(@this.loadingTime, that.loadingTime);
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

        return false;
      }

      return false;
    }

    /// <summary>
    /// Recursive: each call handles one node and then its children, so a parent's full code and
    /// global node always exist before its children need them.
    /// </summary>
    internal static void unifyWbsNode(global::Drarotro.Helpers.AutoIncrementDictionary<string> fullCodeToNodeGlobalId, Dictionary<int, Types.UnifiedWbsNode> globalNodesById, global::Drarotro.Helpers.AutoIncrementDictionary<string> wbsNodeNames, global::UtilFs.Collections.TypedIndexArray<global::Drarotro.WbsNode> nodes, global::UtilFs.Collections.TypedIndexArray<global::System.Collections.Generic.List<int>> nodeIdToChildIds, global::UtilFs.Collections.TypedIndexArray<string> fullCodes, global::UtilFs.Collections.TypedIndexArray<int> nodeScheduleIdToGlobalId, global::Drarotro.WbsNode node) {
      string fullCode;
      var parentNodeId = node.ParentNodeId;
      if (parentNodeId.Tag == 0) {
        // A node with no parent is a root and gets the full code "*".
        fullCode = "*";
      }
      else {
        var parentId = parentNodeId.Item;
        fullCode = PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string>>("%P()\u200b.%P()", new object[]{
                fullCodes.rawArrayUnsafe[parentId],
                node.ShortCode
            }, null));
      }

      fullCodes.rawArrayUnsafe[node.Id] = fullCode;
      // Nodes with the same full code share this global id across snapshots, whatever their local
      // ids are.
      var globalId = fullCodeToNodeGlobalId.GetOrIncrement(fullCode);
      nodeScheduleIdToGlobalId.rawArrayUnsafe[node.Id] = globalId;
      var nameId = wbsNodeNames.GetOrIncrement(node.Name);
      // Only the first node seen for a global id creates the UnifiedWbsNode. Later ones with the
      // same full code keep that node's short code, name id and parent.
      if (UtilFs.General.tryGetv(globalNodesById, globalId).Tag == 0) {
        var parentNodeId2 = node.ParentNodeId;
        if (parentNodeId2.Tag != 0) {
          var parentId2 = parentNodeId2.Item;
          // The parent's global id was stored by the call for the parent, which ran earlier in
          // this recursion.
          var globalParent = globalNodesById[nodeScheduleIdToGlobalId.rawArrayUnsafe[parentId2]];
          // Level is the parent's level plus one, and roots are level 0.
          var globalNode = new Types.UnifiedWbsNode(globalId, node.ShortCode, fullCode, nameId, globalParent.level + 1, FSharpValueOption<Types.UnifiedWbsNode>.NewValueSome(globalParent), new List<Types.UnifiedWbsNode>());
          globalNodesById.Add(globalId, globalNode);
          globalParent.children.Add(globalNode);
        }
        else {
          globalNodesById.Add(globalId, new Types.UnifiedWbsNode(globalId, node.ShortCode, fullCode, nameId, 0, FSharpValueOption<Types.UnifiedWbsNode>.ValueNone, new List<Types.UnifiedWbsNode>()));
        }
      }

      var childIds = nodeIdToChildIds.rawArrayUnsafe[node.Id];
      // Sorts the child list in place, so global ids are handed out in WbsChildOrder order.
      childIds.Sort(new WbsChildOrder(nodes).Invoke);
      foreach (var childId in childIds) {
        unifyWbsNode(fullCodeToNodeGlobalId, globalNodesById, wbsNodeNames, nodes, nodeIdToChildIds, fullCodes, nodeScheduleIdToGlobalId, nodes.rawArrayUnsafe[childId]);
      }
    }

    /// <summary>
    /// Relies on the caller passing activities in order and sharing the two counters between calls.
    /// A repeated activity code makes the dictionary Add throw.
    /// </summary>
    internal static void unifyActivity(global::Drarotro.Helpers.AutoIncrementDictionary<(int, string)> activityNames, Dictionary<string, int> globalActIdByActCode, Dictionary<(int, int, global::Drarotro.RelationshipType), int> globalRelIdByGlobalActIds, Types.UnifiedRel[] globalPredRels, Types.RelsHandle[] globalPredHandles, List<(int, string, int, global::Drarotro.RelationshipType)> deferredPredRels, string[] actCodes, FSharpRef<int> nextGlobalActId, FSharpRef<int> nextGlobalRelId, global::Da.DelayCalculation.UnificationActivity act) {
      globalActIdByActCode.Add(act.code, nextGlobalActId.contents);
      // This activity's predecessor relationships take one contiguous block of ids, starting at
      // the current relationship counter.
      globalPredHandles[nextGlobalActId.contents] = new Types.RelsHandle(nextGlobalRelId.contents, act.predecessors.Count);
      actCodes[nextGlobalActId.contents] = act.code;
      foreach (var name in act.names) {
        // Each name is registered under the pair (global activity id, name), so the same name on
        // two activities gets two entries.
        activityNames.GetOrIncrement((nextGlobalActId.contents, name));
      }

      for (var i = 0; i <= act.predecessors.Count - 1; i++) {
        var pred = act.predecessors[i];
        var relType = pred.Item2;
        var predActivity = pred.Item1;
        // Worked example: with the counter at 5 and three predecessors, the ids are 5, 6 and 7,
        // and the counter then moves to 8.
        var relId = nextGlobalRelId.contents + i;
        var predGlobalId = UtilFs.General.tryGetv(globalActIdByActCode, predActivity.code);
        if (predGlobalId.Tag != 0) {
          // A repeated (pred, succ, type) key throws.
          globalRelIdByGlobalActIds.Add((predGlobalId.Item, nextGlobalActId.contents, relType), relId);
          globalPredRels[relId] = new Types.UnifiedRel(relId, predGlobalId.Item, nextGlobalActId.contents, relType);
        }
        else {
          // The predecessor has no global id yet. Its code and the reserved relId are kept so the
          // caller can resolve the relationship once every activity has an id.
          deferredPredRels.Add((relId, predActivity.code, nextGlobalActId.contents, relType));
        }
      }

      // The counters advance only after the loop, because the ids above are computed from their
      // current values.
      nextGlobalActId.contents += 1;
      nextGlobalRelId.contents += act.predecessors.Count;
    }

    /// <summary>
    /// The project data date and the external activity's four dates become minutes from baseDate. A
    /// date that is absent stays ValueNone. The calendar and driving date pass through unchanged.
    /// </summary>
    internal static Types.ExternalRelationshipWithDrivingDate externalRelationshipWithDrivingDate(DateTime baseDate, Drarotro.ProjectInfo extProj, FSharpValueOption<int> extCal, FSharpValueOption<int> drivingDate, Drarotro.ExternalRelationship extRel) {
      return new Types.ExternalRelationshipWithDrivingDate(extProj.ProjectId, extProj.ProjectName, ValueOption.Map<DateTime, int>(new DateToMinutes(baseDate), extProj.DataDate), extRel.externalActivityId, extRel.externalActivityName, ValueOption.Map<DateTime, int>(new RemainingStartToMinutes(baseDate), extRel.externalActivityRemStart), ValueOption.Map<DateTime, int>(new RemainingFinishToMinutes(baseDate), extRel.externalActivityRemFinish), ValueOption.Map<DateTime, int>(new ActualStartToMinutes(baseDate), extRel.externalActivityActualStart), ValueOption.Map<DateTime, int>(new ActualFinishToMinutes(baseDate), extRel.externalActivityActualFinish), extRel.relType, extRel.lag, extCal, drivingDate);
    }
  }
}
