/*
 * Saves a loaded dataset and builds the two review dialogs that come between loading a dataset and
 * announcing it. saveLoadedDataset collects the snapshots already stored for the selected dataset
 * and hands them to saveDataset, which waits on the save debouncer before saving.
 * showUnalignedActivitiesDialog and showRdaConversionDialog turn a dataset's per-snapshot lists or
 * counts into list box items and keep the dataset in model.loadedDataset.
 * continueAfterUnalignedActivitiesDialog reads the dataset back from there, so it needs one of
 * those handlers to have run first. Each handler returns a new OpenProjectModel, copied field by
 * field with a few fields changed, together with an Elmish command list.
 */
using Controls;
using static Da.DelayCalculation;
using Elmish;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Drarotro;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Da
{
    public static partial class DatasetManagement
    {
        /// <summary>
        /// Passes newSnapshots through unchanged and returns whatever saveDatasetAfterDebounce
        /// produces.
        /// </summary>
        internal static async Task<Tuple<StoredDataset, string, LoadedDataset, Dictionary<int, int[]>>> saveDataset(
            Types.ApplicationContext appCtx,
            OpenProjectModel model,
            LoadedDataset loadedDataset,
            HashSet<int> newSnapshots,
            Unit unitVar)
        {
            // The save starts only once the Processing task of saveDatasetDebouncer has completed,
            // so it never overlaps the work that task stands for.
            await saveDatasetDebouncer.Processing;

            return await saveDatasetAfterDebounce(appCtx, model, loadedDataset, newSnapshots, null);
        }

        /// <summary>
        /// Calling the local async function starts the reading and saving at once, not when the
        /// caller awaits the returned task.
        /// </summary>
        internal static Task<Tuple<StoredDataset, string, LoadedDataset, Dictionary<int, int[]>>> saveLoadedDataset(Types.ApplicationContext appCtx, OpenProjectModel model, LoadedDataset loadedDataset, Unit unitVar)
        {
            async Task<Tuple<StoredDataset, string, LoadedDataset, Dictionary<int, int[]>>> savingLogic()
            {
                HashSet<int> newSnapshots;
                // When no stored dataset is selected there are no saved snapshots to read, so an
                // empty set is passed on.
                if (model.selectedStoredDatasetIdx == null)
                {
                    newSnapshots = new HashSet<int>();
                }
                else
                {
                    var databasePath = appCtx.database.path;
                    // The selected index picks the stored dataset whose id, together with the
                    // database path, tells readExistingDatasetSnapshots where to look.
                    var datasetId = model.storedDatasets[model.selectedStoredDatasetIdx.Value].id;
                    newSnapshots = await readExistingDatasetSnapshots(loadedDataset, databasePath, datasetId);
                }
                return await saveDataset(appCtx, model, loadedDataset, newSnapshots, null);
            }
            return savingLogic();
        }

        internal static Tuple<OpenProjectModel, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> showUnalignedActivitiesDialog(Msg msg, OpenProjectModel model, Unit unitVar)
        {
            // The message must be a ShowUnalignedActivitiesDialog, or the casts throw
            // InvalidCastException. Each entry's Key indexes snapshotInfos and schedules, and its
            // Value holds indices into that schedule's Activities.
            var unalignedActivities = ((Msg.ShowUnalignedActivitiesDialog)msg)._unalignedActivities;
            var storedDataset = ((Msg.ShowUnalignedActivitiesDialog)msg)._storedDataset;
            var dataset = ((Msg.ShowUnalignedActivitiesDialog)msg)._dataset;
            var datasetName = ((Msg.ShowUnalignedActivitiesDialog)msg)._datasetName;

            // The capacity allows one header per snapshot; activity rows and remainder rows grow
            // the list past it.
            var items =
                new List<SuperListBoxItem>(capacity: unalignedActivities.Count);
            foreach (var unalignedOfSnapshot in unalignedActivities)
            {
                var unalignedActivitiesThisSchedule = unalignedOfSnapshot.Value.Length;
                // A snapshot with an empty index array gets no header and no rows.
                if (unalignedActivitiesThisSchedule == 0)
                {
                    continue;
                }

                var scheduleInfo = dataset.snapshotInfos.rawArrayUnsafe[unalignedOfSnapshot.Key];
                // Each item's first argument is items.Count, its position in the list, so indices
                // run 0, 1, 2 and so on across all three templates: 0 is a snapshot header, 1 an
                // activity row, 2 a remainder row.
                items.Add(new SuperListBoxItem(
                    items.Count,
                    new
                    {
                        unalignedActivitiesThisSchedule,
                        scheduleInfo.name,
                        scheduleInfo.description
                    }, itemStylingBindingIndex_override: -1, overrideTemplateIdx: 0));

                var schedule = dataset.schedules.rawArrayUnsafe[unalignedOfSnapshot.Key];
                var unalignedActivitiesShownThisSchedule = 0;
                var unalignedValues = new StringBuilder();

                // At most 10 activities are listed per snapshot. For example, 14 unaligned
                // activities give 10 rows and then a remainder row that says 4.
                for (var i = 0; (i < unalignedOfSnapshot.Value.Length) && (unalignedActivitiesShownThisSchedule < 10); i++)
                {
                    var index = unalignedOfSnapshot.Value[i];

                    var activity = schedule.Activities.rawArrayUnsafe[index];

                    // One builder is reused for every activity, so it is cleared before each row's
                    // text is built.
                    unalignedValues.Clear();
                    // These are the same three tests as isUnaligned. Every value that fails is
                    // listed, and the values are separated by commas.
                    if (activity.ActualStart.IsSome && (activity.ActualStart.Value.Minute != 0))
                    {
                        unalignedValues.Append($"act. start = {activity.ActualStart.Value.ToString()}");
                    }

                    if (activity.ActualFinish.IsSome && (activity.ActualFinish.Value.Minute != 0))
                    {
                        if (unalignedValues.Length > 0)
                        {
                            unalignedValues.Append(", ");
                        }

                        unalignedValues.Append($"act. finish = {activity.ActualFinish.Value.ToString()}");
                    }

                    // For example, a remaining duration of 90 minutes gives 90 % 60 = 30, so the
                    // row shows "rem. dur. = 1.50 hrs".
                    if ((activity.RemainingDuration % 60) != 0)
                    {
                        if (unalignedValues.Length > 0)
                        {
                            unalignedValues.Append(", ");
                        }

                        unalignedValues.Append($"rem. dur. = {(activity.RemainingDuration / 60d).ToString("N2")} hrs"); /* remaining duration is in minutes; shown here in hours */
                    }

                    items.Add(new SuperListBoxItem(
                        items.Count,
                        new
                        {
                            activity.Code,
                            Name = activity.Name,
                            chances = unalignedValues.ToString()
                        }, itemStylingBindingIndex_override: -1, overrideTemplateIdx: 1));
                    unalignedActivitiesShownThisSchedule += 1;
                }

                // This row is added only when the 10-row cap cut the list, and its value is the
                // number of activities left out.
                if (unalignedActivitiesShownThisSchedule < unalignedActivitiesThisSchedule)
                {
                    items.Add(new SuperListBoxItem(
                        items.Count,
                        unalignedActivitiesThisSchedule - unalignedActivitiesShownThisSchedule,
                        itemStylingBindingIndex_override: -1,
                        overrideTemplateIdx: 2)); /* count of the activities not shown */
                }
            }

            // isBusy becomes false and processingMessage null. The dataset is kept in
            // loadedDataset for continueAfterUnalignedActivitiesDialog, the items go into
            // unalignedActivityItems, and no command is issued.
            return Tuple.Create(
                new OpenProjectModel(
                    model.rootNodes,
                    model.inactiveNodes,
                    model.nextNodeId,
                    model.alignActivities,
                    model.storageErrors,
                    model.dataErrors,
                    model.hasNameBeenEdited,
                    model.analysisSetName,
                    false,
                    model.isQuickLoadRequested,
                    null,
                    model.nodeStats,
                    model.storedDatasets,
                    model.selectedStoredDatasetIdx,
                    model.storedDatasetsListBoxController,
                    model.storedDatasetsSearchProvider,
                    FSharpValueOption<Tuple<StoredDataset, string, LoadedDataset>>.NewValueSome(
                        Tuple.Create(storedDataset, datasetName, dataset)
                    ),
                    FSharpValueOption<SuperListBoxItem[]>.NewValueSome(items.ToArray()),
                    model.rdaConversionItems,
                    model.xerCatalogModel
                ),
                FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty
            );
        }

        /// <summary>
        /// Moves past the unaligned activities dialog with the dataset exactly as it is stored in
        /// model.loadedDataset; nothing here changes its schedules.
        /// </summary>
        internal static Tuple<OpenProjectModel, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> continueAfterUnalignedActivitiesDialog(OpenProjectModel model, Unit unitVar)
        {
            // loadedDataset is set by the two show-dialog handlers. Reaching this point without it
            // throws.
            if (model.loadedDataset.IsNone)
            {
                throw new Exception("impossible");
            }

            var storedDataset = model.loadedDataset.Value.Item1;
            var datasetName = model.loadedDataset.Value.Item2;
            var dataset = model.loadedDataset.Value.Item3;

            // With no resource-dependent activities, the dataset is announced at once as an
            // external DatasetLoaded. Otherwise the conversion dialog comes next: for example,
            // resourceDependentCounts [(2, 5)] leads to ShowRdaConversionDialog.
            var msg = dataset.resourceDependentCounts.Length == 0 ?
                Msg.NewExternal(
                    ExternalMsg.NewDatasetLoaded(
                        storedDataset,
                        datasetName,
                        dataset
                    )
                ) :
                Msg.NewShowRdaConversionDialog(
                    storedDataset,
                    datasetName,
                    dataset
                );
            // Every field except unalignedActivityItems is carried over, including isBusy and
            // processingMessage. Cmd.OfFunc.result then dispatches the chosen message.
            return Tuple.Create(
                new OpenProjectModel(
                    model.rootNodes,
                    model.inactiveNodes,
                    model.nextNodeId,
                    model.alignActivities,
                    model.storageErrors,
                    model.dataErrors,
                    model.hasNameBeenEdited,
                    model.analysisSetName,
                    model.isBusy,
                    model.isQuickLoadRequested,
                    model.processingMessage,
                    model.nodeStats,
                    model.storedDatasets,
                    model.selectedStoredDatasetIdx,
                    model.storedDatasetsListBoxController,
                    model.storedDatasetsSearchProvider,
                    model.loadedDataset,
                    FSharpValueOption<SuperListBoxItem[]>.ValueNone, /* reset items */
                    model.rdaConversionItems,
                    model.xerCatalogModel
                ),
                Cmd.OfFunc.result(msg)
            );
        }

        /// <summary>
        /// Lists the resource-dependent activities of each snapshot for the conversion dialog,
        /// using the same three templates as showUnalignedActivitiesDialog: header, activity row
        /// and remainder row.
        /// </summary>
        internal static Tuple<OpenProjectModel, FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>> showRdaConversionDialog(Msg msg, OpenProjectModel model, Unit unitVar)
        {
            var storedDataset = ((Msg.ShowRdaConversionDialog)msg)._storedDataset;
            // The message must be a ShowRdaConversionDialog. Its dataset is read through item3,
            // and the casts throw InvalidCastException for any other message.
            var dataset = ((Msg.ShowRdaConversionDialog)msg).item3;
            var datasetName = ((Msg.ShowRdaConversionDialog)msg)._datasetName;

            var items = new List<SuperListBoxItem>();

            // Each pair is (snapshot index, number of resource-dependent activities). Unlike the
            // unaligned dialog, there is no zero-count check here, because countsPerSnapshot in
            // loadDataset already drops pairs with no activities.
            foreach (var snapshotCount in dataset.resourceDependentCounts)
            {
                items.Add(new SuperListBoxItem(items.Count, new
                {
                    snapshotCount.Item2,
                    dataset.snapshotInfos.rawArrayUnsafe[snapshotCount.Item1].name,
                    dataset.snapshotInfos.rawArrayUnsafe[snapshotCount.Item1].description
                }, itemStylingBindingIndex_override: -1, overrideTemplateIdx: 0));

                var schedule = dataset.schedules.rawArrayUnsafe[snapshotCount.Item1];
                var shown = 0;

                // Unlike the unaligned dialog, which works from index lists, this loop scans the
                // whole schedule in order. It stops at the end of the schedule or after 10
                // resource-dependent activities, and activities of other types are passed over
                // without counting.
                for (var i = 0; (i < schedule.Activities.rawArrayUnsafe.Length) && (shown < 10); i++)
                {
                    var activity = schedule.Activities.rawArrayUnsafe[i];
                    if (activity.ActivityType != ActivityType.ResourceDependent)
                    {
                        continue; /* continue if activity is not an RDA */
                    }

                    items.Add(new SuperListBoxItem(
                        items.Count,
                        new
                        {
                            activity.Code,
                            activity.Name
                        },
                        itemStylingBindingIndex_override: -1, overrideTemplateIdx: 1));
                    shown++;
                }

                // With a count of 3, all 3 activities are shown and no remainder row is added.
                // With a count of 12, 10 are shown and one row reports the other 2.
                if (shown < snapshotCount.Item2)
                {
                    items.Add(new SuperListBoxItem(
                        items.Count,
                        snapshotCount.Item2 - shown,
                        itemStylingBindingIndex_override: -1,
                        overrideTemplateIdx: 2)); /* count of the activities not shown */
                }
            }

            // As in the unaligned dialog, isBusy becomes false, processingMessage null and the
            // dataset is kept in loadedDataset. Here the items go into rdaConversionItems,
            // unalignedActivityItems is left as it was, and no command is issued.
            return Tuple.Create(
                new OpenProjectModel(
                    model.rootNodes,
                    model.inactiveNodes,
                    model.nextNodeId,
                    model.alignActivities,
                    model.storageErrors,
                    model.dataErrors,
                    model.hasNameBeenEdited,
                    model.analysisSetName,
                    false,
                    model.isQuickLoadRequested,
                    null,
                    model.nodeStats,
                    model.storedDatasets,
                    model.selectedStoredDatasetIdx,
                    model.storedDatasetsListBoxController,
                    model.storedDatasetsSearchProvider,
                    FSharpValueOption<Tuple<StoredDataset, string, LoadedDataset>>.NewValueSome(
                        Tuple.Create(storedDataset, datasetName, dataset)
                    ),
                    model.unalignedActivityItems,
                    FSharpValueOption<SuperListBoxItem[]>.NewValueSome(items.ToArray()),
                    model.xerCatalogModel
                ),
                FSharpList<FSharpFunc<FSharpFunc<Msg, Unit>, Unit>>.Empty
            );
        }
    }
}
