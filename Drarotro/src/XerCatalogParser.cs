/*
 * Reads XER files line by line and turns each one into a catalog of its projects; a separate pass
 * collects the milestone ids and names from each file. ParseFileCatalog and ParseMilestoneStrings
 * wrap the two internal parsers. They turn a thrown ParseFileCatalogErrorException into an Error
 * result, turn any other exception into Unknown, and let cancellation escape. Both parsers open
 * the file with openXerFile and walk its table sections. For each table they read the column line
 * through readTableColumns and split every row. Strings found in a file go into a private
 * ActivityStringsSet, which is merged into the caller's shared set only after the whole file has
 * been read. The catalog pass stores each project's milestones in LastActCandidateStorage and
 * narrows them with getActualLastActivities, which follows TASKPRED successor links and reports
 * CycleDetected when the links loop.
 */
using Drarotro.Cs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Linq;
using System.Runtime.InteropServices;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Drarotro
{
    using static XerParsingHelpers;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class XerCatalogParser
    {
        /// <summary>
        /// Literal holding a checking mask for how often to check for cancellation.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public const int LineCheckMask = 2047;

        /// <summary>
        /// Folds all fourteen fields of a CatalogProject into one hash, from the last field
        /// (Externals) back to the first (XerId). These are the same fourteen fields that
        /// CatalogProject.Equals(object, IEqualityComparer) compares. Arrays, dates, the name
        /// option and the last-activities Result are hashed through comp. The project id and file
        /// name use string.GetHashCode, with null giving 0. The activity count and the stub flag go
        /// in as plain ints. The unitVar argument is not read.
        /// </summary>
        internal static int ComputeProjectHash(IEqualityComparer comp, CatalogProject project, Unit unitVar)
        {
            // Each step shifts the running hash (hash << 6 plus hash >> 2), then adds the next
            // value and a fixed constant, relying on int arithmetic that wraps on overflow. From a
            // hash of 0 the shifts add nothing, so Mix(0, 5) is -1640531527 + 5 = -1640531522.
            static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));
            // A null string hashes to 0 instead of throwing, so a project with no id or file name
            // can still be hashed.
            static int StringHash(string text) => text == null ? 0 : text.GetHashCode();

            // The fold starts from 0 and is order dependent: moving a line below gives a different
            // hash for the same project.
            int hash = 0;
            // Externals is an array of structs, hashed by content through the F# generic hasher
            // with comp, not by array reference.
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, project.ExternalsValue));
            // The selected dates array is also hashed by content, so two projects holding separate
            // but equal date arrays hash alike.
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, project.SelectedActivityDatesValue));
            // The Result hashes through its own comparer-aware GetHashCode, which covers both the
            // Ok list and the CycleDetected error.
            hash = Mix(hash, project.LastActivitiesValue.GetHashCode(comp));
            hash = Mix(hash, project.NumActivitiesValue);
            // The stub flag enters the fold as 1 or 0.
            hash = Mix(hash, project.IsExternalStubValue ? 1 : 0);
            hash = Mix(hash, project.MustFinishByValue.GetHashCode(comp));
            hash = Mix(hash, project.CurrentFinishValue.GetHashCode(comp));
            hash = Mix(hash, project.PlannedStartValue.GetHashCode(comp));
            hash = Mix(hash, project.RawDataDateValue.GetHashCode(comp));
            hash = Mix(hash, project.DataDateValue.GetHashCode(comp));
            // The project name is an F# value option, hashed through comp so that ValueNone and
            // ValueSome give different inputs.
            hash = Mix(hash, project.ProjectNameValue.GetHashCode(comp));
            // ProjectIdValue and ContainingFileValue are plain strings and bypass comp.
            hash = Mix(hash, StringHash(project.ProjectIdValue));
            hash = Mix(hash, StringHash(project.ContainingFileValue));
            hash = Mix(hash, project.XerIdValue);
            return hash;
        }

        /// <summary>
        /// Compares the eight fields that CatalogProject.Equals(object, IEqualityComparer) has not
        /// yet tested after checking the id, file, project id, name and the two data dates. The two
        /// methods together cover every field. It returns false at the first difference. Dates and
        /// simple values are tested before the Result and the arrays, which cost more to compare.
        /// </summary>
        internal static bool ProjectsEqualWithComparer(CatalogProject project, CatalogProject other, IEqualityComparer comp, Unit unitVar)
        {
            // ParsedDateTime values compare through their own comparer-aware Equals.
            if (!project.PlannedStartValue.Equals(other.PlannedStartValue, comp))
            {
                return false;
            }
            if (!project.CurrentFinishValue.Equals(other.CurrentFinishValue, comp))
            {
                return false;
            }
            if (!project.MustFinishByValue.Equals(other.MustFinishByValue, comp))
            {
                return false;
            }
            // The stub flag and the activity count are plain value comparisons, so they are tested
            // together in one step.
            if (project.IsExternalStubValue != other.IsExternalStubValue || project.NumActivitiesValue != other.NumActivitiesValue)
            {
                return false;
            }
            // For an Ok list this compares the CatalogLastActivityInfo arrays through comp; a
            // CycleDetected error equals only another CycleDetected.
            if (!project.LastActivitiesValue.Equals(other.LastActivitiesValue, comp))
            {
                return false;
            }
            // The two arrays are compared last, element by element, through the F# generic
            // equality with comp.
            return HashCompare.GenericEqualityWithComparerIntrinsic(comp, project.SelectedActivityDatesValue, other.SelectedActivityDatesValue)
                && HashCompare.GenericEqualityWithComparerIntrinsic(comp, project.ExternalsValue, other.ExternalsValue);
        }

        /// <summary>
        /// The IEquatable counterpart of ProjectsEqualWithComparer, called from
        /// Equals(CatalogProject) after the same leading checks. The three dates here are compared
        /// only by their ticks field, not through a comparer. The Result and the two arrays use F#
        /// ER-mode structural equality.
        /// </summary>
        internal static bool ProjectsEqualStructural(CatalogProject project, CatalogProject other, Unit unitVar)
        {
            return project.PlannedStartValue.ticks == other.PlannedStartValue.ticks
                && project.CurrentFinishValue.ticks == other.CurrentFinishValue.ticks
                && project.MustFinishByValue.ticks == other.MustFinishByValue.ticks
                && project.IsExternalStubValue == other.IsExternalStubValue
                && project.NumActivitiesValue == other.NumActivitiesValue
                && HashCompare.GenericEqualityERIntrinsic(project.LastActivitiesValue, other.LastActivitiesValue)
                && HashCompare.GenericEqualityERIntrinsic(project.SelectedActivityDatesValue, other.SelectedActivityDatesValue)
                && HashCompare.GenericEqualityERIntrinsic(project.ExternalsValue, other.ExternalsValue);
        }

        /// <summary>
        /// Hashes a ParseFileCatalogError by seeding Mix with the case tag and adding the hash of
        /// the case's single field, so two cases holding the same table name still hash apart.
        /// Exceptions are hashed through comp, and table names through string.GetHashCode with null
        /// giving 0. Example: MissingTable with a name hashing to h gives -1640531527 + h + (2
        /// &lt;&lt; 6) + (2 &gt;&gt; 2), that is -1640531527 + h + 128.
        /// </summary>
        internal static int ComputeParseErrorHash(IEqualityComparer comp, ParseFileCatalogError error, Unit unitVar)
        {
            static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));
            static int StringHash(string text) => text == null ? 0 : text.GetHashCode();

            // The switch picks the case by runtime type. Each case class sets its own tag in its
            // constructor, so the seed always matches the case.
            switch (error)
            {
                case ParseFileCatalogError.FileNotFound fileNotFound:
                    // Tag 0 as the seed adds nothing through the shifts, so this is just the
                    // constant plus the hash of the exception.
                    return Mix(0, HashCompare.GenericHashWithComparerIntrinsic(comp, fileNotFound.item));
                case ParseFileCatalogError.MissingTable missingTable:
                    return Mix(2, StringHash(missingTable._tableName));
                case ParseFileCatalogError.TableMissingFieldsLine missingFieldsLine:
                    return Mix(3, StringHash(missingFieldsLine._tableName));
                case ParseFileCatalogError.TableIsMissingFields missingFields:
                    return Mix(4, StringHash(missingFields._tableName));
                case ParseFileCatalogError.FileOpenUnknown fileOpenUnknown:
                    return Mix(5, HashCompare.GenericHashWithComparerIntrinsic(comp, fileOpenUnknown.item));
                case ParseFileCatalogError.Unknown unknown:
                    return Mix(6, HashCompare.GenericHashWithComparerIntrinsic(comp, unknown.item));
                // Only InvalidHeaderLine, tag 1, has no field and lands here; its hash is its tag.
                default:
                    return error._tag;
            }
        }

        /// <summary>
        /// Equality through comp for two errors, where the caller has already made sure other is
        /// not null. Different tags mean different cases and end the test at once. With equal tags,
        /// casting other to the same case class works because each case class passes its own fixed
        /// tag to the base constructor. Table names compare ordinally through string.Equals.
        /// Exceptions compare through comp.
        /// </summary>
        internal static bool ParseErrorsEqualWithComparer(ParseFileCatalogError error, ParseFileCatalogError other, IEqualityComparer comp, Unit unitVar)
        {
            // Comparing tags first keeps the casts below from being reached with a mismatched
            // case.
            if (error._tag != other._tag)
            {
                return false;
            }
            switch (error)
            {
                case ParseFileCatalogError.FileNotFound fileNotFound:
                    return HashCompare.GenericEqualityWithComparerIntrinsic(comp, fileNotFound.item, ((ParseFileCatalogError.FileNotFound)other).item);
                case ParseFileCatalogError.MissingTable missingTable:
                    return string.Equals(missingTable._tableName, ((ParseFileCatalogError.MissingTable)other)._tableName);
                case ParseFileCatalogError.TableMissingFieldsLine missingFieldsLine:
                    return string.Equals(missingFieldsLine._tableName, ((ParseFileCatalogError.TableMissingFieldsLine)other)._tableName);
                case ParseFileCatalogError.TableIsMissingFields missingFields:
                    return string.Equals(missingFields._tableName, ((ParseFileCatalogError.TableIsMissingFields)other)._tableName);
                case ParseFileCatalogError.FileOpenUnknown fileOpenUnknown:
                    return HashCompare.GenericEqualityWithComparerIntrinsic(comp, fileOpenUnknown.item, ((ParseFileCatalogError.FileOpenUnknown)other).item);
                case ParseFileCatalogError.Unknown unknown:
                    return HashCompare.GenericEqualityWithComparerIntrinsic(comp, unknown.item, ((ParseFileCatalogError.Unknown)other).item);
                // Only InvalidHeaderLine reaches here. It carries no data, so matching tags are
                // enough.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Performs the same test as ParseErrorsEqualWithComparer but without a comparer, for
        /// Equals(ParseFileCatalogError). Here other can be null, because the typed Equals passes
        /// its argument straight in, so null is ruled out before its tag is read.
        /// </summary>
        internal static bool ParseErrorsEqualStructural(ParseFileCatalogError error, ParseFileCatalogError other, Unit unitVar)
        {
            if (other == null || error._tag != other._tag)
            {
                return false;
            }
            switch (error)
            {
                case ParseFileCatalogError.FileNotFound fileNotFound:
                    // The exceptions in FileNotFound, FileOpenUnknown and Unknown go through F#
                    // generic equality, which falls back to the exceptions' own Equals.
                    return HashCompare.GenericEqualityERIntrinsic(fileNotFound.item, ((ParseFileCatalogError.FileNotFound)other).item);
                case ParseFileCatalogError.MissingTable missingTable:
                    return string.Equals(missingTable._tableName, ((ParseFileCatalogError.MissingTable)other)._tableName);
                case ParseFileCatalogError.TableMissingFieldsLine missingFieldsLine:
                    return string.Equals(missingFieldsLine._tableName, ((ParseFileCatalogError.TableMissingFieldsLine)other)._tableName);
                case ParseFileCatalogError.TableIsMissingFields missingFields:
                    return string.Equals(missingFields._tableName, ((ParseFileCatalogError.TableIsMissingFields)other)._tableName);
                case ParseFileCatalogError.FileOpenUnknown fileOpenUnknown:
                    return HashCompare.GenericEqualityERIntrinsic(fileOpenUnknown.item, ((ParseFileCatalogError.FileOpenUnknown)other).item);
                case ParseFileCatalogError.Unknown unknown:
                    return HashCompare.GenericEqualityERIntrinsic(unknown.item, ((ParseFileCatalogError.Unknown)other).item);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Counts the rows of a PROJECT table without splitting them. The line after the table name
        /// must start with %F and a tab. After that, each following line that starts with %R and a
        /// tab adds one. A row counts whether or not its fields would parse. The line that ends the
        /// rows is left in currentLine, which is passed by ref, so the caller can examine it as a
        /// possible next table name without reading past it. Column names are not checked on this
        /// path.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        internal static int processProjectTableCountOnly(CancellationToken token, Encoding encoding, LineByLineFileStreamReader reader, ref ReadOnlySpan<byte> currentLine)
        {
            // The prefixes are encoded with the given encoding, so they match the bytes that
            // encoding produces for these characters. They are rebuilt on each call.
            ReadOnlySpan<byte> fieldsPrefix = new ReadOnlySpan<byte>(encoding.GetBytes("%F\t"));
            ReadOnlySpan<byte> rowPrefix = new ReadOnlySpan<byte>(encoding.GetBytes("%R\t"));
            // A missing line, or one that does not begin with %F, fails the whole file as
            // TableMissingFieldsLine for PROJECT.
            if (!reader.tryReadLine(out currentLine) || !currentLine.StartsWith(fieldsPrefix))
            {
                throw new ParseFileCatalogErrorException(ParseFileCatalogError.NewTableMissingFieldsLine("PROJECT"));
            }
            // Counting starts after the %F line, so a table that has a header but no rows counts
            // 0.
            int count = 0;
            while (reader.tryReadLine(out currentLine) && currentLine.StartsWith(rowPrefix))
            {
                // LineCheckMask is 2047, so the token is checked only on lines whose number is a
                // multiple of 2048 (2048, 4096 and so on). This keeps most rows free of the check
                // while still letting long tables be cancelled.
                if ((reader.currentLineNumber & LineCheckMask) == 0)
                {
                    token.ThrowIfCancellationRequested();
                }
                count = count + 1;
            }
            return count;
        }

        /// <summary>
        /// Fails with MissingTable when a file had no PROJECT or no TASK table.
        /// </summary>
        internal static void requireProjectAndTaskTables(bool sawProjectTable, bool sawTaskTable)
        {
            // PROJECT is tested first, so a file lacking both tables reports PROJECT. Both parsers
            // call this only after the file has been read to the end and closed.
            if (!sawProjectTable)
            {
                throw new ParseFileCatalogErrorException(ParseFileCatalogError.NewMissingTable("PROJECT"));
            }
            if (!sawTaskTable)
            {
                throw new ParseFileCatalogErrorException(ParseFileCatalogError.NewMissingTable("TASK"));
            }
        }

        /// <summary>
        /// Opens an XER file for reading and checks its ERMHDR header line.
        /// </summary>
        internal static LineByLineFileStreamReader openXerFile(string file)
        {
            // Declared outside the try so that the stream, once opened, can be handed to the
            // reader after the catch blocks.
            System.IO.FileStream stream;
            try
            {
                // Opened read-only with FileShare.Read, a 4096-byte buffer and the SequentialScan
                // hint for front-to-back reading. Because only read sharing is allowed, a file
                // already open for writing elsewhere fails to open here and is reported as
                // FileOpenUnknown.
                stream = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, 4096, System.IO.FileOptions.SequentialScan);
            }
            catch (System.IO.FileNotFoundException notFound)
            {
                // FileNotFoundException is caught before the general handler so it becomes its own
                // FileNotFound case. A missing directory raises DirectoryNotFoundException, which
                // is not a FileNotFoundException and so ends up as FileOpenUnknown.
                throw new ParseFileCatalogErrorException(ParseFileCatalogError.NewFileNotFound(notFound));
            }
            catch (Exception ex)
            {
                // Every other failure while opening is reported as FileOpenUnknown with the
                // original exception kept, for example access denied or a path that is not valid.
                throw new ParseFileCatalogErrorException(ParseFileCatalogError.NewFileOpenUnknown(ex));
            }
            // The stream is handed to the reader. On success the caller takes the reader and must
            // dispose it, which both parsers do with using.
            LineByLineFileStreamReader reader = new LineByLineFileStreamReader(stream);
            // The first line must begin with the bytes ERMHDR. An empty file, or any other first
            // line, gives InvalidHeaderLine.
            if (!reader.tryReadLine(out ReadOnlySpan<byte> header) || !header.StartsWith("ERMHDR"u8))
            {
                // Disposed before throwing, because on this path no caller ever receives the
                // reader to close it.
                reader.Dispose();
                throw new ParseFileCatalogErrorException(ParseFileCatalogError.InvalidHeaderLine);
            }
            return reader;
        }

        /// <summary>
        /// Reads the "%F" line that follows a table's "%T" line and the column of each wanted field.
        /// </summary>
        internal static Dictionary<string, int> readTableColumns(LineByLineFileStreamReader reader, string tableName, string[] fieldNames, FSharpFunc<KeyValuePair<string, int>, bool> missingFilter)
        {
            // Must be called right after the table-name line has been consumed, because it reads
            // the very next line as the column line. A missing line, or one without the %F tab
            // prefix, raises TableMissingFieldsLine for tableName.
            if (!reader.tryReadLine(out ReadOnlySpan<byte> fieldsLine) || !fieldsLine.StartsWith("%F\t"u8))
            {
                throw new ParseFileCatalogErrorException(ParseFileCatalogError.NewTableMissingFieldsLine(tableName));
            }
            // The keys of the returned map are the requested field names. Each row is later
            // indexed by looking a name up here.
            Dictionary<string, int> columns = getColumnIndices(fieldsLine, fieldNames);
            // Each filter passed in this file flags an entry whose index is -1. SeqModule.Exists
            // stops at the first flagged entry, and any flag fails the table as
            // TableIsMissingFields, so one absent column rejects the whole file.
            if (SeqModule.Exists(missingFilter, columns))
            {
                throw new ParseFileCatalogErrorException(ParseFileCatalogError.NewTableIsMissingFields(tableName));
            }
            return columns;
        }

        /// <summary>
        /// The date that stands for an activity: its start for a start milestone, else its finish;
        /// the actual date where there is one, else the early date.
        /// </summary>
        internal static ParsedDateTime activityDate(ReadOnlySpan<byte> taskType, ReadOnlySpan<byte> actStart, ReadOnlySpan<byte> actEnd, ReadOnlySpan<byte> earlyStart, ReadOnlySpan<byte> earlyEnd)
        {
            // Only TT_Mile counts as a start milestone here. Every other type, TT_FinMile and
            // ordinary activities alike, takes finish dates. Example: a TT_FinMile row with no
            // usable act_end_date falls back to early_end_date, while a TT_Mile row with an actual
            // start uses act_start_date and never looks at the early dates.
            bool isStartMilestone = taskType.SequenceEqual("TT_Mile"u8);
            ParsedDateTime actual = ParsedDateTime.parse(isStartMilestone ? actStart : actEnd);
            // The early date is parsed only when the actual one comes back as none. If both are
            // none, the result is none.
            return actual.IsNone ? ParsedDateTime.parse(isStartMilestone ? earlyStart : earlyEnd) : actual;
        }

        /// <summary>
        /// Both milestone kinds qualify as last-activity candidates and as milestone strings. The
        /// comparisons are exact byte matches, so case and spacing must match the file.
        /// </summary>
        internal static bool isMilestone(ReadOnlySpan<byte> taskType) => taskType.SequenceEqual("TT_Mile"u8) || taskType.SequenceEqual("TT_FinMile"u8);

        /// <summary>
        /// Reduces a project's candidate last activities (its milestones) to those from which no
        /// other candidate can be reached along successor links inside the project.
        /// </summary>
        internal static ActualLastActivitiesResult getActualLastActivities(List<(int, int, int, int)> candidates, List<PredRelationship> relationships)
        {
            // Duplicate candidate ids collapse here, so each is walked once. Item1 of each tuple
            // is the task XER id recorded by LastActCandidateStorage.AddCandidate; the byte
            // offsets in the other items are not needed for the walk.
            HashSet<int> candidateIds = new HashSet<int>();
            foreach ((int, int, int, int) candidate in candidates)
            {
                candidateIds.Add(candidate.Item1);
            }
            // Successor lists keyed by predecessor id. A link saying task 7 follows task 3 puts 7
            // in successors[3]. Duplicate links add duplicate entries, which the walk passes over,
            // since the second entry finds its target already memoised.
            Dictionary<int, List<int>> successors = new Dictionary<int, List<int>>();
            foreach (PredRelationship relationship in relationships)
            {
                // A predecessor's list is created the first time that predecessor appears in a
                // link.
                if (!successors.TryGetValue(relationship.predTaskId, out List<int> list))
                {
                    list = new List<int>();
                    successors[relationship.predTaskId] = list;
                }
                list.Add(relationship.taskId);
            }
            // Activities already walked: true when a candidate lies after them.
            Dictionary<int, bool> reachesCandidate = new Dictionary<int, bool>();
            // The memo is shared by every walk below, so an activity settled during one
            // candidate's walk is not walked again for the next. It holds only settled answers,
            // never activities still being walked.
            try
            {
                // Collected in the enumeration order of candidateIds. The caller filters the
                // stored candidates by membership, so the stored order is the one that shows in
                // the result.
                List<int> actualIds = new List<int>();
                // A candidate is kept when no other candidate can be reached from it. Example:
                // candidates A and B with links A to X and X to B. The walk from A meets B through
                // X, so A is dropped and A and X are memoised true. B has no successors and is
                // kept, giving [B].
                foreach (int id in candidateIds)
                {
                    if (!walkReachesCandidate(id, candidateIds, successors, reachesCandidate))
                    {
                        actualIds.Add(id);
                    }
                }
                return ActualLastActivitiesResult.NewActualIds(actualIds.ToArray());
            }
            catch (CycleDetectedException)
            {
                return ActualLastActivitiesResult.CycleDetected;
            }
        }

        /// <summary>
        /// Walks the successors of start depth first (with its own stack, as logic chains can be
        /// long) and tells whether a candidate lies after it. Meeting an activity that is still on
        /// the walk means the logic loops: CycleDetectedException.
        /// </summary>
        internal static bool walkReachesCandidate(int start, HashSet<int> candidateIds, Dictionary<int, List<int>> successors, Dictionary<int, bool> reachesCandidate)
        {
            // Each stack entry holds an activity and the index of its next successor to try, which
            // replaces recursion. onWalk holds exactly the activities on the stack, so meeting one
            // again as a successor closes a loop. The walk returns true as soon as a successor is
            // a candidate or is memoised as reaching one. It returns false only after every
            // activity below start is settled false. A loop met after a candidate was found is not
            // reported.
            List<int> noSuccessors = new List<int>();
            HashSet<int> onWalk = new HashSet<int> { start };
            Stack<(int node, int nextSuccessor)> stack = new Stack<(int, int)>();
            // Start enters at successor index 0 and is already marked as on the walk.
            stack.Push((start, 0));
            while (stack.Count > 0)
            {
                // Popping and pushing back below, rather than peeking, lets one pop both finish a
                // node and advance it.
                var (node, nextSuccessor) = stack.Pop();
                // An activity with no outgoing links uses the shared empty list, so it finishes on
                // its first pop.
                List<int> nodeSuccessors = successors.TryGetValue(node, out List<int> list) ? list : noSuccessors;
                if (nextSuccessor == nodeSuccessors.Count)
                {
                    // Every successor of node has been tried without reaching a candidate. It is
                    // memoised false so that later walks, and other branches of this one, skip it.
                    reachesCandidate[node] = false;
                    // Leaving onWalk when finished means a later branch that reaches node again is
                    // not taken for a loop; node is skipped through the memo instead.
                    onWalk.Remove(node);
                    continue;
                }
                // The entry is pushed back with its index advanced before the successor is
                // examined. When a candidate turns up, the stack then still holds the full path
                // from start down to node.
                stack.Push((node, nextSuccessor + 1));
                int successor = nodeSuccessors[nextSuccessor];
                // A successor still on the walk is an ancestor of node, so the links loop. The
                // exception unwinds every pending frame straight to getActualLastActivities. A
                // task listed as its own predecessor trips this on the first step.
                if (onWalk.Contains(successor))
                {
                    throw new CycleDetectedException();
                }
                // Reaching any candidate other than start is what disqualifies start. A memoised
                // true means a candidate lies somewhere further down, which also disqualifies it.
                if (candidateIds.Contains(successor) || reachesCandidate.TryGetValue(successor, out bool reaches) && reaches)
                {
                    // Everything on the walk lies before that candidate.
                    foreach (var (walked, _) in stack)
                    {
                        reachesCandidate[walked] = true;
                    }
                    // Once memoised true, these activities stop any later walk that meets them at
                    // its first step.
                    return true;
                }
                // A successor memoised false is skipped without a push, and one memoised true was
                // handled above. Only successors never seen before are descended into.
                if (!reachesCandidate.ContainsKey(successor))
                {
                    onWalk.Add(successor);
                    stack.Push((successor, 0));
                }
            }
            // Reached only after start itself has been popped as finished and memoised false.
            return false;
        }

        /// <summary>
        /// Reads one file's projects into a catalog. The PROJECT and TASK tables are required;
        /// PROJWBS (project names) and TASKPRED (relationships) are read when present.
        /// </summary>
        internal static FileCatalog parseFileCatalogInternal(CancellationToken token, ActivityIdSet idSet, ActivityStringsSet sharedStringsSet, string file)
        {
            // The file's strings reach the shared set only once the whole file has been read.
            ActivityStringsSet stringsSet = new ActivityStringsSet();
            // xerEncoding is used for every byte-to-string decode in this method, including the
            // candidate names that LastActCandidateStorage.GetCandidates decodes later.
            Encoding encoding = xerEncoding;
            // Per PROJECT row in file order: its id, short name, stub flag and dates.
            List<(int xerId, string projectId, bool isStub, ParsedDateTime rawDataDate, ParsedDateTime plannedStart, ParsedDateTime currentFinish, ParsedDateTime mustFinishBy)> projectRows = new List<(int, string, bool, ParsedDateTime, ParsedDateTime, ParsedDateTime, ParsedDateTime)>();
            // PROJECT rows whose proj_id does not parse as an int. They are counted here and
            // otherwise dropped. Rows in other tables that fail to parse are skipped without any
            // count.
            int numFailedProjects = 0;
            // Project names from PROJWBS, keyed by project XER id. A later root row for the same
            // project overwrites an earlier one.
            Dictionary<int, string> projectNames = new Dictionary<int, string>();
            // TASK rows per project id, counted before any milestone test.
            Dictionary<int, int> numActivities = new Dictionary<int, int>();
            // Milestone candidates per project, created on that project's first milestone.
            Dictionary<int, LastActCandidateStorage> candidates = new Dictionary<int, LastActCandidateStorage>();
            // Per project, one slot per id in idSet, created on the first matching task. Slots for
            // ids never seen keep the default ParsedDateTime.
            Dictionary<int, ParsedDateTime[]> selectedDates = new Dictionary<int, ParsedDateTime[]>();
            // TASKPRED links whose two ends lie in the same project, grouped by that project.
            // These alone feed the successor walk.
            Dictionary<int, List<PredRelationship>> relationships = new Dictionary<int, List<PredRelationship>>();
            // Per project, the number of relationships from each predecessor project.
            Dictionary<int, Dictionary<int, int>> externalCounts = new Dictionary<int, Dictionary<int, int>>();
            // Set when the table header is met, even if the table has no rows. Checked after
            // reading by requireProjectAndTaskTables.
            bool sawProjectTable = false;
            bool sawTaskTable = false;
            // One buffer of column ranges, reused for every row. It is passed by ref, so if
            // splitRow swaps in another array, the new one carries over to later rows.
            Range[] ranges = new Range[16];

            // Each pass examines line. A non-table line, or a table not handled here, is passed
            // over by reading the next line. A known table's branch reads all of its rows and
            // leaves in line the first line that is not a row, which the next pass examines
            // without another read. Tables may come in any order, because everything is joined by
            // project id only after reading. A repeated PROJECT table appends more rows.
            using (LineByLineFileStreamReader reader = openXerFile(file))
            {
                // Only the branches that skip a line update hasLine. The table branches leave it
                // as it is and hand back the line that ended their rows.
                bool hasLine = reader.tryReadLine(out ReadOnlySpan<byte> line);
                while (hasLine)
                {
                    // The same 2048-line check also runs here, so passing line by line over a long
                    // table that is not read can still be cancelled.
                    if ((reader.currentLineNumber & LineCheckMask) == 0)
                    {
                        token.ThrowIfCancellationRequested();
                    }
                    // Lines that do not name a table are passed over one at a time.
                    if (!tryGetTableName(line, out ReadOnlySpan<byte> tableName))
                    {
                        hasLine = reader.tryReadLine(out line);
                        continue;
                    }
                    // Table names are matched as exact bytes.
                    if (tableName.SequenceEqual("PROJECT"u8))
                    {
                        sawProjectTable = true;
                        // All seven PROJECT columns are required. A missing one fails the whole
                        // file, not just this table.
                        Dictionary<string, int> columns = readTableColumns(reader, "PROJECT", new[] { "proj_id", "proj_short_name", "export_flag", "last_recalc_date", "plan_start_date", "scd_end_date", "plan_end_date" }, MissingProjectFieldFilter.Instance);
                        // Rows run until the first line without the %R tab prefix, or the end of
                        // the file. That line stays in line for the outer loop.
                        while (reader.tryReadLine(out line) && line.StartsWith("%R\t"u8))
                        {
                            if ((reader.currentLineNumber & LineCheckMask) == 0)
                            {
                                token.ThrowIfCancellationRequested();
                            }
                            // Each field is then read as bytes through the column map and parsed
                            // or decoded at once.
                            XerRow row = splitRow(line, ref ranges);
                            // An unparseable proj_id makes the row count as failed and leaves it
                            // out of the catalog entirely, even if its other fields are fine.
                            if (!tryParseInt(row[columns["proj_id"]], out int projXerId))
                            {
                                numFailedProjects = numFailedProjects + 1;
                                continue;
                            }
                            // An export_flag of N marks the project as a stub. Any other value,
                            // empty included, marks it as a full project. The four dates are
                            // parsed here, but the data-date fallback waits until the projects are
                            // assembled.
                            projectRows.Add((projXerId, encoding.GetString(row[columns["proj_short_name"]]), row[columns["export_flag"]].SequenceEqual("N"u8),
                                ParsedDateTime.parse(row[columns["last_recalc_date"]]), ParsedDateTime.parse(row[columns["plan_start_date"]]),
                                ParsedDateTime.parse(row[columns["scd_end_date"]]), ParsedDateTime.parse(row[columns["plan_end_date"]])));
                        }
                    }
                    else if (tableName.SequenceEqual("PROJWBS"u8))
                    {
                        // PROJWBS columns are required only when the table is present. A file
                        // without PROJWBS leaves every project without a name.
                        Dictionary<string, int> columns = readTableColumns(reader, "PROJWBS", new[] { "proj_id", "proj_node_flag", "wbs_name" }, MissingProjWbsFieldFilter.Instance);
                        while (reader.tryReadLine(out line) && line.StartsWith("%R\t"u8))
                        {
                            if ((reader.currentLineNumber & LineCheckMask) == 0)
                            {
                                token.ThrowIfCancellationRequested();
                            }
                            XerRow row = splitRow(line, ref ranges);
                            // Only rows with proj_node_flag Y supply a project's name. Other WBS
                            // rows are ignored, as are rows whose proj_id does not parse.
                            if (row[columns["proj_node_flag"]].SequenceEqual("Y"u8) && tryParseInt(row[columns["proj_id"]], out int projXerId))
                            {
                                // Decoded with xerEncoding. A later matching row for the same
                                // project replaces this name.
                                projectNames[projXerId] = encoding.GetString(row[columns["wbs_name"]]);
                            }
                        }
                    }
                    else if (tableName.SequenceEqual("TASK"u8))
                    {
                        sawTaskTable = true;
                        // All nine TASK columns are required, including the four date columns that
                        // are only used for selected activities.
                        Dictionary<string, int> columns = readTableColumns(reader, "TASK", new[] { "task_id", "proj_id", "task_code", "task_name", "task_type", "act_start_date", "act_end_date", "early_start_date", "early_end_date" }, MissingTaskFieldFilter.Instance);
                        while (reader.tryReadLine(out line) && line.StartsWith("%R\t"u8))
                        {
                            if ((reader.currentLineNumber & LineCheckMask) == 0)
                            {
                                token.ThrowIfCancellationRequested();
                            }
                            XerRow row = splitRow(line, ref ranges);
                            // Rows without a parseable project id and task id are skipped and not
                            // counted anywhere, not even in numFailedProjects.
                            if (!tryParseInt(row[columns["proj_id"]], out int projXerId) || !tryParseInt(row[columns["task_id"]], out int taskXerId))
                            {
                                continue;
                            }
                            // Counts every kept TASK row, milestone or not. GetValueOrDefault
                            // gives 0 for a project's first row.
                            numActivities[projXerId] = numActivities.GetValueOrDefault(projXerId) + 1;
                            ReadOnlySpan<byte> taskCode = row[columns["task_code"]];
                            ReadOnlySpan<byte> taskType = row[columns["task_type"]];
                            // A milestone is both recorded as a string for the file and stored as
                            // one of this project's candidate last activities.
                            if (isMilestone(taskType))
                            {
                                stringsSet.Add(taskCode, row[columns["task_name"]]);
                                if (!candidates.TryGetValue(projXerId, out LastActCandidateStorage storage))
                                {
                                    storage = new LastActCandidateStorage();
                                    candidates[projXerId] = storage;
                                }
                                // The code and name are copied as raw bytes and decoded only when
                                // the project's result is built, once its data date is known.
                                storage.AddCandidate(taskXerId, taskCode, row[columns["task_name"]]);
                            }
                            // Any task, milestone or not, whose code is in idSet records a date in
                            // that id's slot. If the same code appears twice in one project, the
                            // later row's date wins.
                            int? selectedIndex = idSet.TryGetIndex(taskCode);
                            if (selectedIndex.HasValue)
                            {
                                if (!selectedDates.TryGetValue(projXerId, out ParsedDateTime[] dates))
                                {
                                    // Sized to idSet.Count so that slot indexes line up across
                                    // every project and every file parsed with the same idSet.
                                    dates = new ParsedDateTime[idSet.Count];
                                    selectedDates[projXerId] = dates;
                                }
                                // Example: with three ids in idSet and this task's code at index
                                // 1, the date goes into dates[1] and the other two slots are left
                                // as they are.
                                dates[selectedIndex.Value] = activityDate(taskType, row[columns["act_start_date"]], row[columns["act_end_date"]], row[columns["early_start_date"]], row[columns["early_end_date"]]);
                            }
                        }
                    }
                    else if (tableName.SequenceEqual("TASKPRED"u8))
                    {
                        // All four TASKPRED columns are required once the table appears.
                        Dictionary<string, int> columns = readTableColumns(reader, "TASKPRED", new[] { "task_id", "pred_task_id", "proj_id", "pred_proj_id" }, MissingTaskPredFieldFilter.Instance);
                        while (reader.tryReadLine(out line) && line.StartsWith("%R\t"u8))
                        {
                            if ((reader.currentLineNumber & LineCheckMask) == 0)
                            {
                                token.ThrowIfCancellationRequested();
                            }
                            XerRow row = splitRow(line, ref ranges);
                            // All four ids must parse. A link with any unreadable id is dropped
                            // without trace.
                            if (!tryParseInt(row[columns["proj_id"]], out int projXerId) || !tryParseInt(row[columns["pred_proj_id"]], out int predProjXerId)
                                || !tryParseInt(row[columns["task_id"]], out int taskXerId) || !tryParseInt(row[columns["pred_task_id"]], out int predTaskXerId))
                            {
                                continue;
                            }
                            // Same-project links feed the successor walk. Cross-project links are
                            // only counted, per predecessor project, and never walked.
                            if (projXerId == predProjXerId)
                            {
                                if (!relationships.TryGetValue(projXerId, out List<PredRelationship> list))
                                {
                                    list = new List<PredRelationship>();
                                    relationships[projXerId] = list;
                                }
                                // The successor comes first, then its predecessor, matching the
                                // order in which PredRelationship takes them.
                                list.Add(new PredRelationship(taskXerId, predTaskXerId));
                            }
                            else
                            {
                                if (!externalCounts.TryGetValue(projXerId, out Dictionary<int, int> counts))
                                {
                                    counts = new Dictionary<int, int>();
                                    externalCounts[projXerId] = counts;
                                }
                                // Example: three rows linking project 10 to predecessors in
                                // project 20 give externalCounts[10][20] = 3.
                                counts[predProjXerId] = counts.GetValueOrDefault(predProjXerId) + 1;
                            }
                        }
                    }
                    else
                    {
                        // Tables other than the four handled above are skipped one line per pass
                        // of the outer loop.
                        hasLine = reader.tryReadLine(out line);
                    }
                }
            }

            // Runs after the reader has been disposed, so a file missing a table has still been
            // read to its end first.
            requireProjectAndTaskTables(sawProjectTable, sawTaskTable);

            // One catalog entry per PROJECT row whose id parsed, in file order. Ids seen only in
            // TASK or TASKPRED rows get no entry, and their counts are never read.
            CatalogProject[] projects = new CatalogProject[projectRows.Count];
            for (int i = 0; i < projects.Length; i++)
            {
                // The tuple holds the row's parsed values. Each dictionary below is looked up by
                // this XER id.
                var (xerId, projectId, isStub, rawDataDate, plannedStart, currentFinish, mustFinishBy) = projectRows[i];
                // A project that was never scheduled has its planned start for data date.
                ParsedDateTime dataDate = rawDataDate.IsNone ? plannedStart : rawDataDate;

                // The Result is Error only for a loop in the project's links. Everything else is
                // Ok.
                FSharpResult<CatalogLastActivityInfo[], LastActivitiesError> lastActivities;
                // Only a project with milestones runs the reduction. One without milestones gets
                // an empty Ok list rather than an error.
                if (candidates.TryGetValue(xerId, out LastActCandidateStorage storage))
                {
                    // A project with no internal links gets an empty list, so every distinct
                    // candidate it has is kept.
                    List<PredRelationship> projectRelationships = relationships.GetValueOrDefault(xerId) ?? new List<PredRelationship>();
                    // GetCandidates decodes all stored milestones, each stamped with the data
                    // date. ActualIdFilter then keeps those whose XER id survived the reduction,
                    // in their stored order.
                    lastActivities = getActualLastActivities(storage.candidates, projectRelationships) switch
                    {
                        ActualLastActivitiesResult.ActualIds actual => FSharpResult<CatalogLastActivityInfo[], LastActivitiesError>.NewOk(
                            ArrayModule.Filter(new ActualIdFilter(new HashSet<int>(actual.Item)), storage.GetCandidates(dataDate.dateTime, encoding))),
                        _ => FSharpResult<CatalogLastActivityInfo[], LastActivitiesError>.NewError(LastActivitiesError.CycleDetected),
                    };
                }
                else
                {
                    lastActivities = FSharpResult<CatalogLastActivityInfo[], LastActivitiesError>.NewOk(Array.Empty<CatalogLastActivityInfo>());
                }

                // Each predecessor project counted for this one becomes one ExternalProjectInfo.
                List<ExternalProjectInfo> externals = new List<ExternalProjectInfo>();
                // A project with no cross-project links iterates an empty dictionary and ends up
                // with an empty array.
                foreach (KeyValuePair<int, int> external in externalCounts.GetValueOrDefault(xerId) ?? new Dictionary<int, int>())
                {
                    // A predecessor project missing from the PROJECT table is named by its XER id.
                    int known = projectRows.FindIndex(p => p.xerId == external.Key);
                    // A known predecessor takes its short name and stub flag from its PROJECT row.
                    // FindIndex scans projectRows once per predecessor, and the first matching row
                    // wins if an id repeats.
                    externals.Add(known >= 0
                        ? new ExternalProjectInfo(projectRows[known].projectId, projectRows[known].isStub, external.Value)
                        : new ExternalProjectInfo(external.Key.ToString(), false, external.Value));
                }
                ExternalProjectInfo[] externalsArray = externals.ToArray();
                // Sorted with ExternalProjectInfo.CompareTo: by project id ordinally, then
                // non-stubs first, then by relationship count. The stored order therefore does not
                // depend on dictionary enumeration.
                Array.Sort(externalsArray);

                // Arguments follow the constructor's field order. An id with no PROJWBS name gets
                // ValueNone, and a project with no selected tasks gets a fresh array of default
                // dates of length idSet.Count.
                projects[i] = new CatalogProject(
                    xerId,
                    file,
                    projectId,
                    projectNames.TryGetValue(xerId, out string name) ? FSharpValueOption<string>.NewValueSome(name) : FSharpValueOption<string>.ValueNone,
                    dataDate,
                    rawDataDate,
                    plannedStart,
                    currentFinish,
                    mustFinishBy,
                    isStub,
                    numActivities.GetValueOrDefault(xerId),
                    lastActivities,
                    selectedDates.GetValueOrDefault(xerId) ?? new ParsedDateTime[idSet.Count],
                    externalsArray);
            }
            // Merged only after every step above has succeeded, so a file that throws at any point
            // leaves the shared set untouched.
            sharedStringsSet.AddRange(stringsSet);
            // numFailedProjects counts only PROJECT rows with an unparseable id.
            return new FileCatalog(projects, numFailedProjects);
        }

        /// <summary>
        /// Adds the id and name of every milestone in a file to stringsSet, and gives the number of
        /// projects in the file (what each milestone's count is out of). A file that fails adds nothing.
        /// </summary>
        internal static int parseMilestoneStringsInternal(CancellationToken token, ActivityStringsSet sharedStringsSet, string file)
        {
            // A private set for this file, merged into the shared one only at the end, so a failed
            // file adds nothing.
            ActivityStringsSet stringsSet = new ActivityStringsSet();
            // Sum of PROJECT rows over every PROJECT table in the file, counted whether or not
            // their ids parse. It can therefore differ from the number of entries
            // parseFileCatalogInternal would build.
            int numProjects = 0;
            bool sawProjectTable = false;
            bool sawTaskTable = false;
            // Reused for every TASK row, as in the catalog pass.
            Range[] ranges = new Range[16];

            // The same open and ERMHDR check as the catalog pass, with the same error cases.
            using (LineByLineFileStreamReader reader = openXerFile(file))
            {
                bool hasLine = reader.tryReadLine(out ReadOnlySpan<byte> line);
                while (hasLine)
                {
                    if ((reader.currentLineNumber & LineCheckMask) == 0)
                    {
                        token.ThrowIfCancellationRequested();
                    }
                    // Lines that do not name a table are passed over here one at a time.
                    if (!tryGetTableName(line, out ReadOnlySpan<byte> tableName))
                    {
                        hasLine = reader.tryReadLine(out line);
                    }
                    else if (tableName.SequenceEqual("PROJECT"u8))
                    {
                        sawProjectTable = true;
                        // The count helper leaves the line after the rows in line through ref. No
                        // read happens here; the next pass examines that line.
                        numProjects = numProjects + processProjectTableCountOnly(token, xerEncoding, reader, ref line);
                    }
                    else if (tableName.SequenceEqual("TASK"u8))
                    {
                        sawTaskTable = true;
                        // Only three TASK columns are needed here, so a file lacking the id or
                        // date columns still passes this step even though the catalog pass would
                        // reject it.
                        Dictionary<string, int> columns = readTableColumns(reader, "TASK", new[] { "task_code", "task_name", "task_type" }, MissingMilestoneFieldFilter.Instance);
                        while (reader.tryReadLine(out line) && line.StartsWith("%R\t"u8))
                        {
                            if ((reader.currentLineNumber & LineCheckMask) == 0)
                            {
                                token.ThrowIfCancellationRequested();
                            }
                            XerRow row = splitRow(line, ref ranges);
                            // Milestone test on the raw task_type bytes, the same as in the
                            // catalog pass.
                            if (isMilestone(row[columns["task_type"]]))
                            {
                                // Each milestone row adds its code and name once. A code seen in
                                // several projects is added once for each row.
                                stringsSet.Add(row[columns["task_code"]], row[columns["task_name"]]);
                            }
                        }
                    }
                    else
                    {
                        // PROJWBS, TASKPRED and every other table are skipped here.
                        hasLine = reader.tryReadLine(out line);
                    }
                }
            }

            // Runs after the file is closed. A failure here also keeps this file's strings out of
            // the shared set.
            requireProjectAndTaskTables(sawProjectTable, sawTaskTable);
            sharedStringsSet.AddRange(stringsSet);
            // The project count is returned only when both tables were present.
            return numProjects;
        }

        /// <summary>
        /// The public entry for one file. Expected failures come back as Error values, while
        /// cancellation still escapes as OperationCanceledException so a caller can stop a batch.
        /// idSet fixes the length and order of each project's selected dates. stringsSet receives
        /// the file's milestone strings only when the parse succeeds.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        [global::Microsoft.FSharp.Core.CompilationSourceName("parseFileCatalog")]
        public static FSharpResult<FileCatalog, ParseFileCatalogError> ParseFileCatalog(CancellationToken token, ActivityIdSet idSet, ActivityStringsSet stringsSet, string file)
        {
            try
            {
                return FSharpResult<FileCatalog, ParseFileCatalogError>.NewOk(parseFileCatalogInternal(token, idSet, stringsSet, file));
            }
            catch (ParseFileCatalogErrorException parseError)
            {
                // Data0 holds the case thrown by openXerFile, readTableColumns, the PROJECT row
                // counter or requireProjectAndTaskTables.
                return FSharpResult<FileCatalog, ParseFileCatalogError>.NewError(parseError.Data0);
            }
            catch (OperationCanceledException)
            {
                // Rethrown before the general handler below, which would otherwise turn a
                // cancellation into Unknown.
                throw;
            }
            catch (Exception ex)
            {
                // Anything else, such as a read failure after the file opened, becomes Unknown
                // with the exception kept.
                return FSharpResult<FileCatalog, ParseFileCatalogError>.NewError(ParseFileCatalogError.NewUnknown(ex));
            }
        }

        /// <summary>
        /// Uses the same error mapping as ParseFileCatalog, but for the milestone pass. Ok holds
        /// the number of PROJECT rows in the file.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        [global::Microsoft.FSharp.Core.CompilationSourceName("parseMilestoneStrings")]
        public static FSharpResult<int, ParseFileCatalogError> ParseMilestoneStrings(CancellationToken token, ActivityStringsSet stringsSet, string file)
        {
            try
            {
                return FSharpResult<int, ParseFileCatalogError>.NewOk(parseMilestoneStringsInternal(token, stringsSet, file));
            }
            catch (ParseFileCatalogErrorException parseError)
            {
                // The same cases as the catalog pass can arise here, except that
                // TableIsMissingFields for TASK depends only on the three columns this pass needs.
                return FSharpResult<int, ParseFileCatalogError>.NewError(parseError.Data0);
            }
            catch (OperationCanceledException)
            {
                // Cancellation passes through unchanged, for the same reason as in
                // ParseFileCatalog.
                throw;
            }
            catch (Exception ex)
            {
                return FSharpResult<int, ParseFileCatalogError>.NewError(ParseFileCatalogError.NewUnknown(ex));
            }
        }

        /// <summary>
        /// A structure representing information on a stored activity that has been the last activity
        /// for a project at some point during its execution.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        [global::Microsoft.FSharp.Core.StructAttribute]
        public readonly struct CatalogLastActivityInfo : global::System.IEquatable<CatalogLastActivityInfo>, global::System.Collections.IStructuralEquatable, global::System.IComparable<CatalogLastActivityInfo>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// XER database id of the activity.
            /// </summary>
            /// <remarks>
            /// This is the primary key into the TASK table of the XER file that this activity came from.
            /// </remarks>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int XerIdValue;
            /// <summary>
            /// The 'actId' of the activity from the XER file.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string ActIdValue;
            /// <summary>
            /// The friendly activity name from the XER file.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string ActNameValue;
            /// <summary>
            /// Date of the XER file (e.g., the data date of the project from which we extracted this information).
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly global::System.DateTime DateValue;
            /// <summary>
            /// XER database id of the activity.
            /// </summary>
            /// <remarks>
            /// This is the primary key into the TASK table of the XER file that this activity came from.
            /// </remarks>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public int XerId
            {
                // XerId holds a task_id from the TASK table. ActualIdFilter matches on this value.
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return XerIdValue;
                }
            }
            /// <summary>
            /// The 'actId' of the activity from the XER file.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public string actId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ActIdValue;
                }
            }
            /// <summary>
            /// The friendly activity name from the XER file.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public string actName
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ActNameValue;
                }
            }
            /// <summary>
            /// Date of the XER file (e.g., the data date of the project from which we extracted this information).
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public global::System.DateTime Date
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return DateValue;
                }
            }
            /// <param name="xerId">
            /// XER database id of the activity.
            /// </param>
            /// <param name="actId">
            /// The 'actId' of the activity from the XER file.
            /// </param>
            /// <param name="actName">
            /// The friendly activity name from the XER file.
            /// </param>
            /// <param name="date">
            /// Date of the XER file (e.g., the data date of the project from which we extracted this information).
            /// </param>
            public CatalogLastActivityInfo(int xerId, string actId, string actName, global::System.DateTime date)
            {
                // Every candidate of one project is built with the same date, the project's data
                // date passed to GetCandidates, not a date of the activity.
                XerIdValue = xerId;
                ActIdValue = actId;
                ActNameValue = actName;
                DateValue = date;
            }
            public override string ToString()
            {
                // Formats the value with the F# %+A printer.
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.CatalogLastActivityInfo, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);

            }
            /// <summary>
            /// Orders by XerId, then ActId and ActName (both ordinal and case sensitive), then
            /// Date. Each nested pair of tests (&gt;= 0, then &lt;= 0) means the two keys are equal
            /// and the next key decides; otherwise the current difference is returned. Example: ids
            /// 5 and 9 give -1 without looking at the strings.
            /// </summary>
            public int CompareTo(CatalogLastActivityInfo obj)
            {
                int xerIdOrder;
                int thisId = XerIdValue;
                int otherId = obj.XerIdValue;
                // The sign is built from two comparisons rather than a subtraction, so ids of
                // opposite sign and large size cannot overflow.
                xerIdOrder = ((thisId > otherId) ? 1 : 0) - ((thisId < otherId) ? 1 : 0);
                if (xerIdOrder >= 0)
                {
                    if (xerIdOrder <= 0)
                    {
                        // string.CompareOrdinal puts null before any string, so a candidate with a
                        // null id sorts first among equal XerIds.
                        int actIdOrder = string.CompareOrdinal(ActIdValue, obj.ActIdValue);
                        if (actIdOrder >= 0)
                        {
                            if (actIdOrder <= 0)
                            {
                                int actNameOrder = string.CompareOrdinal(ActNameValue, obj.ActNameValue);
                                if (actNameOrder >= 0)
                                {
                                    if (actNameOrder <= 0)
                                    {
                                        // DateTime.Compare orders by ticks alone.
                                        return DateTime.Compare(DateValue, obj.DateValue);
                                    }
                                    return actNameOrder;
                                }
                                return actNameOrder;
                            }
                            return actIdOrder;
                        }
                        return actIdOrder;
                    }
                    return xerIdOrder;
                }
                return xerIdOrder;
            }
            /// <summary>
            /// An obj that is not this struct throws InvalidCastException, and a null obj cannot be
            /// unboxed, so it throws as well.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((CatalogLastActivityInfo)obj);
            }
            /// <summary>
            /// The comparer argument is not used. The order is the same as
            /// CompareTo(CatalogLastActivityInfo).
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                CatalogLastActivityInfo other = (CatalogLastActivityInfo)obj;
                int xerIdOrder;
                int thisId = XerIdValue;
                int otherId = other.XerIdValue;
                xerIdOrder = ((thisId > otherId) ? 1 : 0) - ((thisId < otherId) ? 1 : 0);
                if (xerIdOrder >= 0)
                {
                    if (xerIdOrder <= 0)
                    {
                        int actIdOrder = string.CompareOrdinal(ActIdValue, other.ActIdValue);
                        if (actIdOrder >= 0)
                        {
                            if (actIdOrder <= 0)
                            {
                                int actNameOrder = string.CompareOrdinal(ActNameValue, other.ActNameValue);
                                if (actNameOrder >= 0)
                                {
                                    if (actNameOrder <= 0)
                                    {
                                        return DateTime.Compare(DateValue, other.DateValue);
                                    }
                                    return actNameOrder;
                                }
                                return actNameOrder;
                            }
                            return actIdOrder;
                        }
                        return actIdOrder;
                    }
                    return xerIdOrder;
                }
                return xerIdOrder;
            }
            /// <summary>
            /// Folds Date, ActName, ActId and XerId, in reverse field order, with the mixing step
            /// used by ComputeProjectHash. Only the date goes through comp. The strings use
            /// string.GetHashCode, with null giving 0.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, DateValue) + ((hash << 6) + (hash >> 2)));
                string text = ActNameValue;
                int textHash;
                if (text == null)
                {
                    textHash = 0;
                }
                else
                {
                    textHash = text.GetHashCode();
                }
                hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
                text = ActIdValue;
                if (text == null)
                {
                    textHash = 0;
                }
                else
                {
                    textHash = text.GetHashCode();
                }
                hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (XerIdValue + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            public override int GetHashCode()
            {
                // Uses the F# generic equality comparer for the date part of the hash.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// comp is not used. The test is the same four-field one as
            /// Equals(CatalogLastActivityInfo), and a boxed value of any other type gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is CatalogLastActivityInfo)
                {
                    CatalogLastActivityInfo other = (CatalogLastActivityInfo)obj;
                    if (XerIdValue == other.XerIdValue)
                    {
                        if (string.Equals(ActIdValue, other.ActIdValue))
                        {
                            if (string.Equals(ActNameValue, other.ActNameValue))
                            {
                                // DateTime.Equals compares ticks only and ignores Kind.
                                return DateTime.Equals(DateValue, other.DateValue);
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
            /// Strings compare ordinally through string.Equals, and the cheap id test runs first.
            /// </summary>
            public bool Equals(CatalogLastActivityInfo obj)
            {
                if (XerIdValue == obj.XerIdValue)
                {
                    if (string.Equals(ActIdValue, obj.ActIdValue))
                    {
                        if (string.Equals(ActNameValue, obj.ActNameValue))
                        {
                            return DateTime.Equals(DateValue, obj.DateValue);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            public override bool Equals(object obj)
            {
                if (obj is CatalogLastActivityInfo)
                {
                    return Equals((CatalogLastActivityInfo)obj);
                }
                return false;
            }
        }
        /// <summary>
        /// An enumeration of the possible errors arising from picking out 'projects with last activities' from a raw XER file.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        public sealed class LastActivitiesError : global::System.IEquatable<LastActivitiesError>, global::System.Collections.IStructuralEquatable, global::System.IComparable<LastActivitiesError>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// The single case, CycleDetected, is one shared instance, and it is the only instance
            /// this file creates.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly LastActivitiesError _unique_CycleDetected = new LastActivitiesError();
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LastActivitiesError()
            {
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static LastActivitiesError CycleDetected
            {
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
                get
                {
                    return _unique_CycleDetected;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    // Always 0, because the union has one case.
                    return 0;
                }
            }
            [CompilerGenerated]
            [SpecialName]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.LastActivitiesError, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+0.8A")).Invoke(this);
            }
            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.LastActivitiesError, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);
            }
            /// <summary>
            /// Any two non-null errors compare equal, since the one case carries no data. A null
            /// argument sorts before this.
            /// </summary>
            public int CompareTo(LastActivitiesError obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        return 0;
                    }
                    return 1;
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
            public int CompareTo(object obj)
            {
                return CompareTo((LastActivitiesError)obj);
            }
            public int CompareTo(object obj, IComparer comp)
            {
                LastActivitiesError other = (LastActivitiesError)obj;
                if (this != null)
                {
                    if (other != null)
                    {
                        return 0;
                    }
                    return 1;
                }
                if (other != null)
                {
                    return -1;
                }
                return 0;
            }
            /// <summary>
            /// Every value hashes to 0, matching the rule that all values are equal.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return 0;
                }
                return 0;
            }
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// True for any LastActivitiesError, whatever comp is.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is LastActivitiesError)
                    {
                        return true;
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Equal to any non-null LastActivitiesError.
            /// </summary>
            public bool Equals(LastActivitiesError obj)
            {
                if (this != null)
                {
                    return obj != null;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            public sealed override bool Equals(object obj)
            {
                if (obj is LastActivitiesError other)
                {
                    return Equals(other);
                }
                return false;
            }
        }
        /// <summary>
        /// Compact storage for the candidate last activities of a project.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
        public class LastActCandidateStorage
        {
            /// <summary>
            /// The id and name bytes of every candidate, stored back to back. Only the first
            /// numBytes bytes are in use.
            /// </summary>
            internal byte[] bytesArray;
            /// <summary>
            /// The write position in bytesArray, which is the end of the last stored name.
            /// </summary>
            internal int numBytes;
            /// <summary>
            /// Per candidate: its XER id, the start of its id bytes, the start of its name bytes,
            /// and the name length. The id length is the gap between the two starts, so it is not
            /// stored.
            /// </summary>
            internal List<(int, int, int, int)> candidates;
            public LastActCandidateStorage()
            {
                // Starts at 1024 bytes and grows in AddCandidate.
                bytesArray = new byte[1024];
                numBytes = 0;
                candidates = new List<(int, int, int, int)>();
            }
            /// <summary>
            /// Appends the id bytes and then the name bytes at numBytes, and records where they
            /// went. Example: an empty storage given a 4-byte id and a 10-byte name writes the id
            /// at 0 to 3 and the name at 4 to 13, leaves numBytes at 14, and records (xerId, 0, 4,
            /// 10). The next candidate starts at 14.
            /// </summary>
            public void AddCandidate(int xerId, ReadOnlySpan<byte> idBytes, ReadOnlySpan<byte> nameBytes)
            {
                int totalLength = idBytes.Length + nameBytes.Length;
                if (numBytes + totalLength > bytesArray.Length)
                {
                    // When the pair would run past the end, the array is resized to twice its
                    // current length before copying. Array.Resize keeps the bytes already stored.
                    Array.Resize(ref bytesArray, 2 * bytesArray.Length);
                }
                int idStart = numBytes;
                int nameStart = numBytes + idBytes.Length;
                // Taken after the resize, so the span covers the current array.
                Span<byte> span = bytesArray.AsSpan();
                idBytes.CopyTo(span.Slice(idStart));
                nameBytes.CopyTo(span.Slice(nameStart));
                numBytes = numBytes + totalLength;
                // Entries are kept in the order the TASK rows listed them, and GetCandidates
                // returns them in that order.
                candidates.Add((xerId, idStart, nameStart, nameBytes.Length));
            }
            /// <summary>
            /// Decodes every stored candidate, in insertion order, into a CatalogLastActivityInfo
            /// stamped with date. Nothing is removed, so a second call returns the same list again.
            /// Narrowing the list to the actual last activities is left to the caller.
            /// </summary>
            public CatalogLastActivityInfo[] GetCandidates(DateTime date, Encoding encoding)
            {
                List<CatalogLastActivityInfo> list = new List<CatalogLastActivityInfo>();
                ReadOnlySpan<byte> bytes = bytesArray.AsSpan();
                foreach ((int, int, int, int) item in candidates)
                {
                    var (xerId, idStart, nameStart, nameLength) = item;
                    // The id runs from idStart up to nameStart. For example, starts of 0 and 4
                    // give a 4-byte id.
                    string actId = encoding.GetString(bytes.Slice(idStart, nameStart - idStart));
                    string actName = encoding.GetString(bytes.Slice(nameStart, nameLength));
                    CatalogLastActivityInfo info = new CatalogLastActivityInfo(xerId, actId, actName, date);
                    list.Add(info);
                }
                return list.ToArray();
            }
        }
        /// <summary>
        /// Information on an 'external' project predecessor mentioned in a project's out-of-file relationships.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        [global::Microsoft.FSharp.Core.StructAttribute]
        public readonly struct ExternalProjectInfo : global::System.IEquatable<ExternalProjectInfo>, global::System.Collections.IStructuralEquatable, global::System.IComparable<ExternalProjectInfo>, global::System.IComparable,
            global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// This project's 'projId'.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string ProjectIdValue;
            /// <summary>
            /// A flag indicating whether this external project predecessor belongs to an import-only project.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly bool ProjectIsStubValue;
            /// <summary>
            /// An integer indicating the total number of relationships to this external project predecessor.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int NumExternalRelationshipsValue;
            /// <summary>
            /// This project's 'projId'.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public string projId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ProjectIdValue;
                }
            }
            /// <summary>
            /// A flag indicating whether this external project predecessor belongs to an import-only project.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public bool projIsStub
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ProjectIsStubValue;
                }
            }
            /// <summary>
            /// An integer indicating the total number of relationships to this external project predecessor.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public int numExternalRelationships
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return NumExternalRelationshipsValue;
                }
            }
            /// <param name="projId">
            /// This project's 'projId'.
            /// </param>
            /// <param name="projIsStub">
            /// A flag indicating whether this external project predecessor belongs to an import-only project.
            /// </param>
            /// <param name="numExternalRelationships">
            /// An integer indicating the total number of relationships to this external project predecessor.
            /// </param>
            public ExternalProjectInfo(string projId, bool projIsStub, int numExternalRelationships)
            {
                // projId is the predecessor's short name from its PROJECT row, or its XER id as
                // text when the file has no row for it. numExternalRelationships counts the
                // TASKPRED rows from that project.
                ProjectIdValue = projId;
                ProjectIsStubValue = projIsStub;
                NumExternalRelationshipsValue = numExternalRelationships;
            }
            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.ExternalProjectInfo, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);

            }
            /// <summary>
            /// Orders by projId ordinally, then by stub flag with false before true, then by
            /// relationship count ascending. Example: (P1, false, 3) sorts before (P1, true, 1),
            /// which sorts before (P2, false, 0).
            /// </summary>
            public int CompareTo(ExternalProjectInfo obj)
            {
                int projIdOrder;
                projIdOrder = string.CompareOrdinal(ProjectIdValue, obj.ProjectIdValue);
                if (projIdOrder >= 0)
                {
                    if (projIdOrder <= 0)
                    {
                        // The flags map to 0 and 1, so the difference is -1, 0 or 1 and cannot
                        // overflow.
                        int stubOrder = (ProjectIsStubValue ? 1 : 0) - (obj.ProjectIsStubValue ? 1 : 0);
                        if (stubOrder >= 0)
                        {
                            if (stubOrder <= 0)
                            {
                                int thisCount = NumExternalRelationshipsValue;
                                int otherCount = obj.NumExternalRelationshipsValue;
                                // The sign comes from two comparisons, so large counts never
                                // overflow a subtraction.
                                return ((thisCount > otherCount) ? 1 : 0) - ((thisCount < otherCount) ? 1 : 0);
                            }
                            return stubOrder;
                        }
                        return stubOrder;
                    }
                    return projIdOrder;
                }
                return projIdOrder;
            }
            public int CompareTo(object obj)
            {
                return CompareTo((ExternalProjectInfo)obj);
            }
            /// <summary>
            /// comp is ignored. The order is the same as CompareTo(ExternalProjectInfo).
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                ExternalProjectInfo other = (ExternalProjectInfo)obj;
                int projIdOrder;
                projIdOrder = string.CompareOrdinal(ProjectIdValue, other.ProjectIdValue);
                if (projIdOrder >= 0)
                {
                    if (projIdOrder <= 0)
                    {
                        int stubOrder = (ProjectIsStubValue ? 1 : 0) - (other.ProjectIsStubValue ? 1 : 0);
                        if (stubOrder >= 0)
                        {
                            if (stubOrder <= 0)
                            {
                                int thisCount = NumExternalRelationshipsValue;
                                int otherCount = other.NumExternalRelationshipsValue;
                                return ((thisCount > otherCount) ? 1 : 0) - ((thisCount < otherCount) ? 1 : 0);
                            }
                            return stubOrder;
                        }
                        return stubOrder;
                    }
                    return projIdOrder;
                }
                return projIdOrder;
            }
            /// <summary>
            /// Folds the count, the stub flag and projId, in reverse field order, with the shared
            /// mixing step. A null projId adds 0.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (NumExternalRelationshipsValue + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((ProjectIsStubValue ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                string text = ProjectIdValue;
                int textHash;
                if (text == null)
                {
                    textHash = 0;
                }
                else
                {
                    textHash = text.GetHashCode();
                }
                hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// comp is not used. The test is the same three-field one as
            /// Equals(ExternalProjectInfo).
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is ExternalProjectInfo)
                {
                    ExternalProjectInfo other = (ExternalProjectInfo)obj;
                    if (string.Equals(ProjectIdValue, other.ProjectIdValue))
                    {
                        if (ProjectIsStubValue == other.ProjectIsStubValue)
                        {
                            return NumExternalRelationshipsValue == other.NumExternalRelationshipsValue;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            public bool Equals(ExternalProjectInfo obj)
            {
                if (string.Equals(ProjectIdValue, obj.ProjectIdValue))
                {
                    if (ProjectIsStubValue == obj.ProjectIsStubValue)
                    {
                        return NumExternalRelationshipsValue == obj.NumExternalRelationshipsValue;
                    }
                    return false;
                }
                return false;
            }
            public override bool Equals(object obj)
            {
                if (obj is ExternalProjectInfo)
                {
                    return Equals((ExternalProjectInfo)obj);
                }
                return false;
            }
        }
        /// <summary>
        /// Contents of a project parsed from a raw XER file.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class CatalogProject : global::System.IEquatable<CatalogProject>, global::System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// The 'internal' XER row id for this project.
            /// </summary>
            /// <remarks>
            /// Key into the PROJECT table in a project XER file.
            /// </remarks>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int XerIdValue;
            /// <summary>
            /// The original raw file name into which this project was loaded.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string ContainingFileValue;
            /// <summary>
            /// The 'external' project id/code.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string ProjectIdValue;
            /// <summary>
            /// Optional project name field.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpValueOption<string> ProjectNameValue;
            /// <summary>
            /// The project "data date".
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly ParsedDateTime DataDateValue;
            /// <summary>
            /// The raw project "data date" as found in the file.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly ParsedDateTime RawDataDateValue;
            /// <summary>
            /// The project planned start.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly ParsedDateTime PlannedStartValue;
            /// <summary>
            /// The project current finish.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly ParsedDateTime CurrentFinishValue;
            /// <summary>
            /// The "must finish by" project date.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly ParsedDateTime MustFinishByValue;
            /// <summary>
            /// True if this project is an external stub project in the file, false if a full project.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly bool IsExternalStubValue;
            /// <summary>
            /// Total number of activities in the project.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int NumActivitiesValue;
            /// <summary>
            /// List of project "last activities" information in a project.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpResult<CatalogLastActivityInfo[], LastActivitiesError> LastActivitiesValue;
            /// <summary>
            /// Array of each activity's 'selected date'.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly ParsedDateTime[] SelectedActivityDatesValue;
            /// <summary>
            /// Information on any 'external' project predecessors this project has.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly ExternalProjectInfo[] ExternalsValue;
            /// <summary>
            /// The 'internal' XER row id for this project.
            /// </summary>
            /// <remarks>
            /// Key into the PROJECT table in a project XER file.
            /// </remarks>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public int XerId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return XerIdValue;
                }
            }
            /// <summary>
            /// The original raw file name into which this project was loaded.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public string ContainingFile
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ContainingFileValue;
                }
            }
            /// <summary>
            /// The 'external' project id/code.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public string ProjectId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ProjectIdValue;
                }
            }
            /// <summary>
            /// Optional project name field.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public FSharpValueOption<string> ProjectName
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ProjectNameValue;
                }
            }
            /// <summary>
            /// The project "data date".
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public ParsedDateTime DataDate
            {
                // Equal to RawDataDate when that parsed, otherwise to PlannedStart, as set by
                // parseFileCatalogInternal.
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return DataDateValue;
                }
            }
            /// <summary>
            /// The raw project "data date" as found in the file.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
            public ParsedDateTime RawDataDate
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return RawDataDateValue;
                }
            }
            /// <summary>
            /// The project planned start.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
            public ParsedDateTime PlannedStart
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return PlannedStartValue;
                }
            }
            /// <summary>
            /// The project current finish.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
            public ParsedDateTime CurrentFinish
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return CurrentFinishValue;
                }
            }
            /// <summary>
            /// The "must finish by" project date.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
            public ParsedDateTime MustFinishBy
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return MustFinishByValue;
                }
            }
            /// <summary>
            /// True if this project is an external stub project in the file, false if a full project.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
            public bool IsExternalStub
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return IsExternalStubValue;
                }
            }
            /// <summary>
            /// Total number of activities in the project.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
            public int NumActivities
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return NumActivitiesValue;
                }
            }
            /// <summary>
            /// List of project "last activities" information in a project.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
            public FSharpResult<CatalogLastActivityInfo[], LastActivitiesError> LastActivities
            {
                // Error CycleDetected when the project's links loop. Otherwise Ok with the
                // narrowed candidate list, which is empty when the project has no milestones.
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return LastActivitiesValue;
                }
            }
            /// <summary>
            /// Array of each activity's 'selected date'.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
            public ParsedDateTime[] SelectedActivityDates
            {
                // Indexed by the position of each id in the ActivityIdSet given to the parse, with
                // length idSet.Count.
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return SelectedActivityDatesValue;
                }
            }
            /// <summary>
            /// Information on any 'external' project predecessors this project has.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
            public ExternalProjectInfo[] Externals
            {
                // Sorted by ExternalProjectInfo.CompareTo.
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ExternalsValue;
                }
            }
            /// <param name="xerId">
            /// The 'internal' XER row id for this project.
            /// </param>
            /// <param name="containingFile">
            /// The original raw file name into which this project was loaded.
            /// </param>
            /// <param name="projectId">
            /// The 'external' project id/code.
            /// </param>
            /// <param name="projectName">
            /// Optional project name field.
            /// </param>
            /// <param name="dataDate">
            /// The project "data date".
            /// </param>
            /// <param name="rawDataDate">
            /// The raw project "data date" as found in the file.
            /// </param>
            /// <param name="plannedStart">
            /// The project planned start.
            /// </param>
            /// <param name="currentFinish">
            /// The project current finish.
            /// </param>
            /// <param name="mustFinishBy">
            /// The "must finish by" project date.
            /// </param>
            /// <param name="isExternalStub">
            /// True if this project is an external stub project in the file, false if a full project.
            /// </param>
            /// <param name="numActivities">
            /// Total number of activities in the project.
            /// </param>
            /// <param name="lastActivities">
            /// List of project "last activities" information in a project.
            /// </param>
            /// <param name="selectedActivityDates">
            /// Array of each activity's 'selected date'.
            /// </param>
            /// <param name="externals">
            /// Information on any 'external' project predecessors this project has.
            /// </param>
            public CatalogProject(int xerId, string containingFile, string projectId, FSharpValueOption<string> projectName, ParsedDateTime dataDate, ParsedDateTime rawDataDate, ParsedDateTime plannedStart, ParsedDateTime currentFinish, ParsedDateTime mustFinishBy, bool isExternalStub, int numActivities, FSharpResult<CatalogLastActivityInfo[], LastActivitiesError> lastActivities, ParsedDateTime[] selectedActivityDates, ExternalProjectInfo[] externals)
            {
                // Stores the arguments as given. Arrays are kept by reference, so changing the
                // caller's array later changes this project too.
                XerIdValue = xerId;
                ContainingFileValue = containingFile;
                ProjectIdValue = projectId;
                ProjectNameValue = projectName;
                DataDateValue = dataDate;
                RawDataDateValue = rawDataDate;
                PlannedStartValue = plannedStart;
                CurrentFinishValue = currentFinish;
                MustFinishByValue = mustFinishBy;
                IsExternalStubValue = isExternalStub;
                NumActivitiesValue = numActivities;
                LastActivitiesValue = lastActivities;
                SelectedActivityDatesValue = selectedActivityDates;
                ExternalsValue = externals;
            }
            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.CatalogProject, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);

            }
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    // Delegates to ComputeProjectHash with comp.
                    return ComputeProjectHash(comp, this, null);
                }
                return 0;
            }
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Tests the six leading fields here, cheapest first, then hands the remaining eight to
            /// ProjectsEqualWithComparer through comp. Any obj that is not a CatalogProject,
            /// including null, gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is CatalogProject other)
                    {
                        if (XerIdValue == other.XerIdValue)
                        {
                            if (string.Equals(ContainingFileValue, other.ContainingFileValue))
                            {
                                if (string.Equals(ProjectIdValue, other.ProjectIdValue))
                                {
                                    FSharpValueOption<string> thisName = ProjectNameValue;
                                    FSharpValueOption<string> otherName = other.ProjectNameValue;
                                    // The name option compares through comp, so ValueNone equals
                                    // only ValueNone.
                                    if (thisName.Equals(otherName, comp))
                                    {
                                        ParsedDateTime thisDataDate = DataDateValue;
                                        ParsedDateTime otherDataDate = other.DataDateValue;
                                        if (thisDataDate.Equals(otherDataDate, comp))
                                        {
                                            ParsedDateTime thisRawDataDate = RawDataDateValue;
                                            ParsedDateTime otherRawDataDate = other.RawDataDateValue;
                                            if (thisRawDataDate.Equals(otherRawDataDate, comp))
                                            {
                                                return ProjectsEqualWithComparer(this, other, comp, null);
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
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Follows the same order of checks as the comparer version, but the dates compare by
            /// their ticks field and the name through F# ER equality. The remaining fields go to
            /// ProjectsEqualStructural.
            /// </summary>
            public bool Equals(CatalogProject obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (XerIdValue == obj.XerIdValue)
                        {
                            if (string.Equals(ContainingFileValue, obj.ContainingFileValue))
                            {
                                if (string.Equals(ProjectIdValue, obj.ProjectIdValue))
                                {
                                    if (HashCompare.GenericEqualityERIntrinsic(ProjectNameValue, obj.ProjectNameValue))
                                    {
                                        ParsedDateTime thisDate = DataDateValue;
                                        ParsedDateTime otherDate = obj.DataDateValue;
                                        if (thisDate.ticks == otherDate.ticks)
                                        {
                                            thisDate = RawDataDateValue;
                                            otherDate = obj.RawDataDateValue;
                                            if (thisDate.ticks == otherDate.ticks)
                                            {
                                                return ProjectsEqualStructural(this, obj, null);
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
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            public sealed override bool Equals(object obj)
            {
                // Any obj that is not a CatalogProject, null included, gives false.
                if (obj is CatalogProject other)
                {
                    return Equals(other);
                }
                return false;
            }
        }
        /// <summary>
        /// Catalog of projects found in a given file.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class FileCatalog : global::System.IEquatable<FileCatalog>, global::System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// Catalog entries.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly CatalogProject[] ProjectsArray;
            /// <summary>
            /// Number of 'failed' projects (corrupt, ill-formed, etc.)
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int NumFailedProjectsValue;
            /// <summary>
            /// Catalog entries.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public CatalogProject[] projects
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ProjectsArray;
                }
            }
            /// <summary>
            /// Number of 'failed' projects (corrupt, ill-formed, etc.)
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public int numFailedProjects
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return NumFailedProjectsValue;
                }
            }
            /// <param name="projects">
            /// Catalog entries.
            /// </param>
            /// <param name="numFailedProjects">
            /// Number of 'failed' projects (corrupt, ill-formed, etc.)
            /// </param>
            public FileCatalog(CatalogProject[] projects, int numFailedProjects)
            {
                // The array is stored as given. Projects appear in PROJECT-table order.
                ProjectsArray = projects;
                NumFailedProjectsValue = numFailedProjects;
            }
            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.FileCatalog, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);

            }
            /// <summary>
            /// Folds NumFailedProjects first, then the projects array hashed by content through
            /// comp.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hash = 0;
                    hash = -1640531527 + (NumFailedProjectsValue + ((hash << 6) + (hash >> 2)));
                    hash = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, ProjectsArray) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                return 0;
            }
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// The arrays compare element by element through comp, then the failed counts are
            /// compared.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is FileCatalog other)
                    {
                        if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, ProjectsArray, other.ProjectsArray))
                        {
                            return NumFailedProjectsValue == other.NumFailedProjectsValue;
                        }
                        return false;
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            public bool Equals(FileCatalog obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // Each CatalogProject in the arrays compares through its typed Equals,
                        // pair by pair in order.
                        if (HashCompare.GenericEqualityERIntrinsic(ProjectsArray, obj.ProjectsArray))
                        {
                            return NumFailedProjectsValue == obj.NumFailedProjectsValue;
                        }
                        return false;
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            public sealed override bool Equals(object obj)
            {
                if (obj is FileCatalog other)
                {
                    return Equals(other);
                }
                return false;
            }
        }
        /// <summary>
        /// Possible errors arising from performing the file catalog operation.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        public class ParseFileCatalogError : global::System.IEquatable<ParseFileCatalogError>, global::System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// Case number from 0 to 6, fixed by each case class's constructor, or 1 for the
            /// InvalidHeaderLine instance. ParseErrorsEqualWithComparer, ParseErrorsEqualStructural
            /// and ComputeParseErrorHash rely on it matching the object's class.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _tag;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly ParseFileCatalogError _unique_InvalidHeaderLine = new ParseFileCatalogError(1);
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ParseFileCatalogError(int _tag)
            {
                this._tag = _tag;
            }
            [CompilerGenerated]
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            public static ParseFileCatalogError NewFileNotFound(global::System.IO.FileNotFoundException item)
            {
                // Each New factory wraps its argument in the matching case class without checking
                // or copying it.
                return new FileNotFound(item);
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsFileNotFound
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    // The Is properties test the stored tag instead of checking the runtime type.
                    return Tag == 0;
                }
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static ParseFileCatalogError InvalidHeaderLine
            {
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
                get
                {
                    return _unique_InvalidHeaderLine;
                }
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsInvalidHeaderLine
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return Tag == 1;
                }
            }
            [CompilerGenerated]
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
            public static ParseFileCatalogError NewMissingTable(string _tableName)
            {
                return new MissingTable(_tableName);
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsMissingTable
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return Tag == 2;
                }
            }
            [CompilerGenerated]
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
            public static ParseFileCatalogError NewTableMissingFieldsLine(string _tableName)
            {
                return new TableMissingFieldsLine(_tableName);
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsTableMissingFieldsLine
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return Tag == 3;
                }
            }
            [CompilerGenerated]
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
            public static ParseFileCatalogError NewTableIsMissingFields(string _tableName)
            {
                return new TableIsMissingFields(_tableName);
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsTableIsMissingFields
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return Tag == 4;
                }
            }
            [CompilerGenerated]
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)]
            public static ParseFileCatalogError NewFileOpenUnknown(global::System.Exception item)
            {
                return new FileOpenUnknown(item);
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsFileOpenUnknown
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return Tag == 5;
                }
            }
            [CompilerGenerated]
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)]
            public static ParseFileCatalogError NewUnknown(global::System.Exception item)
            {
                return new Unknown(item);
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsUnknown
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return Tag == 6;
                }
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _tag;
                }
            }
            [CompilerGenerated]
            [SpecialName]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.ParseFileCatalogError, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+0.8A")).Invoke(this);
            }
            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.ParseFileCatalogError, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);
            }
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    // Delegates to ComputeParseErrorHash, which mixes the tag with the case's
                    // field.
                    return ComputeParseErrorHash(comp, this, null);
                }
                return 0;
            }
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Values of different case classes never compare equal. The field test is in
            /// ParseErrorsEqualWithComparer.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is ParseFileCatalogError other)
                    {
                        return ParseErrorsEqualWithComparer(this, other, comp, null);
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Unlike the object overloads, a null argument reaches ParseErrorsEqualStructural,
            /// which returns false for it.
            /// </summary>
            public bool Equals(ParseFileCatalogError obj)
            {
                if (this != null)
                {
                    return ParseErrorsEqualStructural(this, obj, null);
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            public sealed override bool Equals(object obj)
            {
                if (obj is ParseFileCatalogError other)
                {
                    return Equals(other);
                }
                return false;
            }
            /// <summary>
            /// An error in which the input file could not be found.
            /// </summary>
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(FileNotFoundDebugView))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            [CompilerGenerated]
            [SpecialName]
            public class FileNotFound : ParseFileCatalogError
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly global::System.IO.FileNotFoundException item;
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal FileNotFound(global::System.IO.FileNotFoundException item)
                    : base(0)
                {
                    // The original exception is kept whole.
                    this.item = item;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public global::System.IO.FileNotFoundException Item
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return item;
                    }
                }
            }
            /// <summary>
            /// An error with a missing table in the file.
            /// </summary>
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(MissingTableDebugView))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            [CompilerGenerated]
            [SpecialName]
            public class MissingTable : ParseFileCatalogError
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly string _tableName;
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal MissingTable(string _tableName)
                    : base(2)
                {
                    // Holds the name given by requireProjectAndTaskTables: PROJECT or TASK.
                    this._tableName = _tableName;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public string tableName
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return _tableName;
                    }
                }
            }
            /// <summary>
            /// An error in which the headers for a table did not have the right format.
            /// </summary>
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(TableMissingFieldsLineDebugView))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            [CompilerGenerated]
            [SpecialName]
            public class TableMissingFieldsLine : ParseFileCatalogError
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly string _tableName;
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal TableMissingFieldsLine(string _tableName)
                    : base(3)
                {
                    // The table whose %F line was missing: the name given to readTableColumns, or
                    // PROJECT from the count-only row reader.
                    this._tableName = _tableName;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public string tableName
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return _tableName;
                    }
                }
            }
            /// <summary>
            /// An error in which a table was missing fields or incomplete.
            /// </summary>
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(TableIsMissingFieldsDebugView))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            [CompilerGenerated]
            [SpecialName]
            public class TableIsMissingFields : ParseFileCatalogError
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly string _tableName;
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal TableIsMissingFields(string _tableName)
                    : base(4)
                {
                    // Raised by readTableColumns when any requested column is flagged by its
                    // filter.
                    this._tableName = _tableName;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public string tableName
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return _tableName;
                    }
                }
            }
            /// <summary>
            /// An error from the OS as to why we could not open the file.
            /// </summary>
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(FileOpenUnknownDebugView))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            [CompilerGenerated]
            [SpecialName]
            public class FileOpenUnknown : ParseFileCatalogError
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly global::System.Exception item;
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal FileOpenUnknown(global::System.Exception item)
                    : base(5)
                {
                    // Any exception other than FileNotFoundException raised while the file was
                    // being opened.
                    this.item = item;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public global::System.Exception Item
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return item;
                    }
                }
            }
            /// <summary>
            /// The case for any other exception except cancellation, set by the two public wrappers
            /// when parsing throws something other than a ParseFileCatalogErrorException.
            /// </summary>
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(UnknownDebugView))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            [CompilerGenerated]
            [SpecialName]
            public class Unknown : ParseFileCatalogError
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly global::System.Exception item;
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal Unknown(global::System.Exception item)
                    : base(6)
                {
                    this.item = item;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public global::System.Exception Item
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return item;
                    }
                }
            }
            /// <summary>
            /// A debugger view that shows the case's single field. It is reached only through the
            /// DebuggerTypeProxy attribute on the case class.
            /// </summary>
            [CompilerGenerated]
            [SpecialName]
            internal class FileNotFoundDebugView
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal FileNotFound _obj;
                [global::System.Diagnostics.DebuggerNonUserCode]
                public FileNotFoundDebugView(FileNotFound obj)
                {
                    _obj = obj;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public global::System.IO.FileNotFoundException Item
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }
            }
            [CompilerGenerated]
            [SpecialName]
            internal class MissingTableDebugView
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal MissingTable _obj;
                [global::System.Diagnostics.DebuggerNonUserCode]
                public MissingTableDebugView(MissingTable obj)
                {
                    _obj = obj;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public string tableName
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return _obj._tableName;
                    }
                }
            }
            [CompilerGenerated]
            [SpecialName]
            internal class TableMissingFieldsLineDebugView
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal TableMissingFieldsLine _obj;
                [global::System.Diagnostics.DebuggerNonUserCode]
                public TableMissingFieldsLineDebugView(TableMissingFieldsLine obj)
                {
                    _obj = obj;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public string tableName
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return _obj._tableName;
                    }
                }
            }
            [CompilerGenerated]
            [SpecialName]
            internal class TableIsMissingFieldsDebugView
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal TableIsMissingFields _obj;
                [global::System.Diagnostics.DebuggerNonUserCode]
                public TableIsMissingFieldsDebugView(TableIsMissingFields obj)
                {
                    _obj = obj;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public string tableName
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return _obj._tableName;
                    }
                }
            }
            [CompilerGenerated]
            [SpecialName]
            internal class FileOpenUnknownDebugView
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal FileOpenUnknown _obj;
                [global::System.Diagnostics.DebuggerNonUserCode]
                public FileOpenUnknownDebugView(FileOpenUnknown obj)
                {
                    _obj = obj;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public global::System.Exception Item
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }
            }
            [CompilerGenerated]
            [SpecialName]
            internal class UnknownDebugView
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal Unknown _obj;
                [global::System.Diagnostics.DebuggerNonUserCode]
                public UnknownDebugView(Unknown obj)
                {
                    _obj = obj;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public global::System.Exception Item
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }
            }
        }
        /// <summary>
        /// Exception class for passing a parse failure up the stack.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
        internal class ParseFileCatalogErrorException : global::System.Exception, global::System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// The error case to report. The public wrappers read it back through Data0 and return
            /// it as an Error result.
            /// </summary>
            internal readonly ParseFileCatalogError ParseErrorValue;
            internal ParseFileCatalogErrorException(ParseFileCatalogError data0)
            {
                ParseErrorValue = data0;
            }
            internal ParseFileCatalogErrorException()
            {
            }
            protected ParseFileCatalogErrorException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            internal ParseFileCatalogError Data0
            {
                get
                {
                    return ParseErrorValue;
                }
            }
            /// <summary>
            /// The message is produced by the F# %+A printer rather than from stored text.
            /// </summary>
            public override string Message
            {
                get
                {
                    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                        new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<ParseFileCatalogErrorException, string>, Unit, string, string>("%+A")).Invoke(this);
                }
            }
            /// <summary>
            /// The hash of the carried error, mixed once.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hash = 0;
                    hash = -1640531527 + (Data0.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                return 0;
            }
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Equal when obj is also this exception type and carries an error that is equal under
            /// comp.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is Exception ex)
                    {
                        if (ex is ParseFileCatalogErrorException other)
                        {
                            return Data0.Equals(other.Data0, comp);
                        }
                        return false;
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Compares the carried errors with their typed Equals.
            /// </summary>
            internal bool Equals(Exception obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (obj is ParseFileCatalogErrorException other)
                        {
                            return Data0.Equals(other.Data0);
                        }
                        return false;
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            public override bool Equals(object obj)
            {
                if (obj is Exception ex)
                {
                    return Equals(ex);
                }
                return false;
            }
        }
        /// <summary>
        /// Exception class for passing a 'cycle detected' event up the stack.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
        internal class CycleDetectedException : global::System.Exception, global::System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// Carries no data. In this file it is thrown only by walkReachesCandidate, to abandon
            /// every pending walk of a project, and caught by getActualLastActivities.
            /// </summary>
            internal CycleDetectedException()
            {
            }
            protected CycleDetectedException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
            public override string Message
            {
                get
                {
                    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                        new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<CycleDetectedException, string>, Unit, string, string>("%+A")).Invoke(this);
                }
            }
            /// <summary>
            /// Every instance hashes to 0 and compares equal, since the exception has no fields.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return 0;
                }
                return 0;
            }
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is Exception ex)
                    {
                        if (ex is CycleDetectedException)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            internal bool Equals(Exception obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (obj is CycleDetectedException)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            public override bool Equals(object obj)
            {
                if (obj is Exception ex)
                {
                    return Equals(ex);
                }
                return false;
            }
        }
        /// <summary>
        /// An arbitrary predecessor to a task in the system.
        /// </summary>
        /// <remarks>
        /// Includes (positive) task ids for where we found this relationship in the TASKPRED table
        /// and the task id of the given predecessor task.  All of these ids are primary keys into
        /// the TASK table of the source XER.
        /// </remarks>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        [global::Microsoft.FSharp.Core.StructAttribute]
        public readonly struct PredRelationship : global::System.IEquatable<PredRelationship>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PredRelationship>, global::System.IComparable,
            global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// XER database id of the task that has this predecessor.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int TaskIdValue;
            /// <summary>
            /// XER database id of the predecessor task to 'taskId'.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int PredTaskIdValue;
            /// <summary>
            /// XER database id of the task that has this predecessor.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public int taskId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return TaskIdValue;
                }
            }
            /// <summary>
            /// XER database id of the predecessor task to 'taskId'.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public int predTaskId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return PredTaskIdValue;
                }
            }
            /// <param name="taskId">
            /// XER database id of the task that has this predecessor.
            /// </param>
            /// <param name="predTaskId">
            /// XER database id of the predecessor task to 'taskId'.
            /// </param>
            public PredRelationship(int taskId, int predTaskId)
            {
                // taskId is the successor and predTaskId is the task before it.
                // getActualLastActivities keys its successor map by predTaskId.
                TaskIdValue = taskId;
                PredTaskIdValue = predTaskId;
            }
            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.PredRelationship, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);

            }
            /// <summary>
            /// Orders by taskId and then predTaskId. Each sign is computed from comparisons, so no
            /// subtraction can overflow.
            /// </summary>
            public int CompareTo(PredRelationship obj)
            {
                int taskIdOrder;
                int thisId = TaskIdValue;
                int otherId = obj.TaskIdValue;
                taskIdOrder = ((thisId > otherId) ? 1 : 0) - ((thisId < otherId) ? 1 : 0);
                if (taskIdOrder >= 0)
                {
                    if (taskIdOrder <= 0)
                    {
                        thisId = PredTaskIdValue;
                        otherId = obj.PredTaskIdValue;
                        return ((thisId > otherId) ? 1 : 0) - ((thisId < otherId) ? 1 : 0);
                    }
                    return taskIdOrder;
                }
                return taskIdOrder;
            }
            public int CompareTo(object obj)
            {
                return CompareTo((PredRelationship)obj);
            }
            /// <summary>
            /// comp is ignored. The order is the same as CompareTo(PredRelationship).
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                PredRelationship other = (PredRelationship)obj;
                int taskIdOrder;
                int thisId = TaskIdValue;
                int otherId = other.TaskIdValue;
                taskIdOrder = ((thisId > otherId) ? 1 : 0) - ((thisId < otherId) ? 1 : 0);
                if (taskIdOrder >= 0)
                {
                    if (taskIdOrder <= 0)
                    {
                        thisId = PredTaskIdValue;
                        otherId = other.PredTaskIdValue;
                        return ((thisId > otherId) ? 1 : 0) - ((thisId < otherId) ? 1 : 0);
                    }
                    return taskIdOrder;
                }
                return taskIdOrder;
            }
            /// <summary>
            /// Folds predTaskId and then taskId with the shared mixing step.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (PredTaskIdValue + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (TaskIdValue + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// comp is not used. Both ids must match.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is PredRelationship)
                {
                    PredRelationship other = (PredRelationship)obj;
                    if (TaskIdValue == other.TaskIdValue)
                    {
                        return PredTaskIdValue == other.PredTaskIdValue;
                    }
                    return false;
                }
                return false;
            }
            public bool Equals(PredRelationship obj)
            {
                if (TaskIdValue == obj.TaskIdValue)
                {
                    return PredTaskIdValue == obj.PredTaskIdValue;
                }
                return false;
            }
            public override bool Equals(object obj)
            {
                if (obj is PredRelationship)
                {
                    return Equals((PredRelationship)obj);
                }
                return false;
            }
        }
        /// <summary>
        /// The column check for the PROJECT table. It flags an entry whose column index is -1, and
        /// readTableColumns raises TableIsMissingFields when any entry is flagged.
        /// </summary>
        [global::System.Serializable]
        [CompilerGenerated]
        internal sealed class MissingProjectFieldFilter : FSharpFunc<KeyValuePair<string, int>, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal MissingProjectFieldFilter()
            {
            }
            public override bool Invoke(KeyValuePair<string, int> kvp)
            {
                return kvp.Value == -1;
            }

            /// <summary>
            /// One shared instance, created by the static constructor and passed to
            /// readTableColumns.
            /// </summary>
            internal static readonly MissingProjectFieldFilter Instance;

            static MissingProjectFieldFilter()
            {
                Instance = new MissingProjectFieldFilter();
            }
        }
        /// <summary>
        /// The same test as MissingProjectFieldFilter, used for PROJWBS.
        /// </summary>
        [global::System.Serializable]
        [CompilerGenerated]
        internal sealed class MissingProjWbsFieldFilter : FSharpFunc<KeyValuePair<string, int>, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal MissingProjWbsFieldFilter()
            {
            }
            public override bool Invoke(KeyValuePair<string, int> kvp)
            {
                return kvp.Value == -1;
            }

            internal static readonly MissingProjWbsFieldFilter Instance;

            static MissingProjWbsFieldFilter()
            {
                MissingProjWbsFieldFilter.Instance = new MissingProjWbsFieldFilter();
            }
        }
        /// <summary>
        /// The same test, used for TASK in the catalog pass.
        /// </summary>
        [global::System.Serializable]
        [CompilerGenerated]
        internal sealed class MissingTaskFieldFilter : FSharpFunc<KeyValuePair<string, int>, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal MissingTaskFieldFilter()
            {
            }
            public override bool Invoke(KeyValuePair<string, int> kvp)
            {
                return kvp.Value == -1;
            }

            internal static readonly MissingTaskFieldFilter Instance;

            static MissingTaskFieldFilter()
            {
                MissingTaskFieldFilter.Instance = new MissingTaskFieldFilter();
            }
        }
        /// <summary>
        /// The same test, used for TASKPRED.
        /// </summary>
        [global::System.Serializable]
        [CompilerGenerated]
        internal sealed class MissingTaskPredFieldFilter : FSharpFunc<KeyValuePair<string, int>, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal MissingTaskPredFieldFilter()
            {
            }
            public override bool Invoke(KeyValuePair<string, int> kvp)
            {
                return kvp.Value == -1;
            }

            internal static readonly MissingTaskPredFieldFilter Instance;

            static MissingTaskPredFieldFilter()
            {
                MissingTaskPredFieldFilter.Instance = new MissingTaskPredFieldFilter();
            }
        }
        /// <summary>
        /// The same test, used for TASK in the milestone-strings pass.
        /// </summary>
        [CompilerGenerated]
        [global::System.Serializable]
        internal sealed class MissingMilestoneFieldFilter : FSharpFunc<KeyValuePair<string, int>, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal MissingMilestoneFieldFilter()
            {
            }
            public override bool Invoke(KeyValuePair<string, int> kvp)
            {
                return kvp.Value == -1;
            }

            internal static readonly MissingMilestoneFieldFilter Instance;

            static MissingMilestoneFieldFilter()
            {
                Instance = new MissingMilestoneFieldFilter();
            }
        }
        /// <summary>
        /// Result of reducing a project's candidate last activities to its actual last activities.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [global::Microsoft.FSharp.Core.RequireQualifiedAccess]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        public abstract class ActualLastActivitiesResult : global::System.IEquatable<ActualLastActivitiesResult>, global::System.Collections.IStructuralEquatable, global::System.IComparable<ActualLastActivitiesResult>, global::System.IComparable,
            global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// The ids of the actual last activities.
            /// </summary>
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(ActualIdsDebugView))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            [CompilerGenerated]
            [SpecialName]
            public class ActualIds : ActualLastActivitiesResult
            {
                /// <summary>
                /// Task XER ids of the candidates that were kept, in the enumeration order of the
                /// candidate set in getActualLastActivities.
                /// </summary>
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly int[] item;
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal ActualIds(int[] item)
                {
                    this.item = item;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public int[] Item
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return item;
                    }
                }
            }
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxy(typeof(CycleDetectedDebugView))]
            [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            [CompilerGenerated]
            [SpecialName]
            internal class _CycleDetected : ActualLastActivitiesResult
            {
                /// <summary>
                /// The CycleDetected case. It has no data, so only the shared instance below is
                /// ever created.
                /// </summary>
                [global::System.Diagnostics.DebuggerNonUserCode]
                internal _CycleDetected()
                {
                }
            }
            /// <summary>
            /// The shared instance returned by CycleDetected.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly ActualLastActivitiesResult _unique_CycleDetected = new _CycleDetected();
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ActualLastActivitiesResult()
            {
            }
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            [CompilerGenerated]
            public static ActualLastActivitiesResult NewActualIds(int[] item)
            {
                return new ActualIds(item);
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsActualIds
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this is ActualIds;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static ActualLastActivitiesResult CycleDetected
            {
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
                get
                {
                    return _unique_CycleDetected;
                }
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsCycleDetected
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this is _CycleDetected;
                }
            }
            [CompilerGenerated]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    // The case is read from the runtime type: 1 for _CycleDetected, 0 otherwise.
                    int result;
                    if (this is _CycleDetected)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                    return result;
                }
            }
            [CompilerGenerated]
            [SpecialName]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.ActualLastActivitiesResult, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+0.8A")).Invoke(this);
            }
            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Drarotro.XerCatalogParser.ActualLastActivitiesResult, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);
            }
            /// <summary>
            /// Orders by tag, so ActualIds (0) comes before CycleDetected (1). Two ActualIds values
            /// compare their id arrays with the F# generic comparer, and two CycleDetected values
            /// are equal. A null argument sorts first.
            /// </summary>
            public int CompareTo(ActualLastActivitiesResult obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int thisTag = Tag;
                        int otherTag = obj.Tag;
                        if (thisTag == otherTag)
                        {
                            if (this is ActualIds actualIds)
                            {
                                if (obj is ActualIds otherIds)
                                {
                                    return HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, actualIds.item, otherIds.item);
                                }
                                return 0;
                            }
                            return 0;
                        }
                        return thisTag - otherTag;
                    }
                    return 1;
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
            public int CompareTo(object obj)
            {
                return CompareTo((ActualLastActivitiesResult)obj);
            }
            /// <summary>
            /// The same order as CompareTo(ActualLastActivitiesResult), with the array comparison
            /// done through comp.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                ActualLastActivitiesResult other = (ActualLastActivitiesResult)obj;
                if (this != null)
                {
                    if (other != null)
                    {
                        int thisTag = Tag;
                        int otherTag = other.Tag;
                        if (thisTag == otherTag)
                        {
                            if (this is ActualIds actualIds)
                            {
                                if (other is ActualIds otherIds)
                                {
                                    return HashCompare.GenericComparisonWithComparerIntrinsic(comp, actualIds.item, otherIds.item);
                                }
                                return 0;
                            }
                            return 0;
                        }
                        return thisTag - otherTag;
                    }
                    return 1;
                }
                if (other != null)
                {
                    return -1;
                }
                return 0;
            }
            /// <summary>
            /// ActualIds hashes its array by content through comp and mixes once from 0.
            /// CycleDetected hashes to its tag, 1.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hash = 0;
                    if (this is ActualIds actualIds)
                    {
                        hash = 0;
                        hash = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, actualIds.item) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    return Tag;
                }
                return 0;
            }
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Equal when the tags match and, for ActualIds, the arrays hold the same ids in the
            /// same positions.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is ActualLastActivitiesResult other)
                    {
                        int thisTag = Tag;
                        int otherTag = other.Tag;
                        if (thisTag == otherTag)
                        {
                            if (this is ActualIds actualIds)
                            {
                                if (other is ActualIds otherIds)
                                {
                                    return HashCompare.GenericEqualityWithComparerIntrinsic(comp, actualIds.item, otherIds.item);
                                }
                                return true;
                            }
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            public bool Equals(ActualLastActivitiesResult obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int thisTag = Tag;
                        int otherTag = obj.Tag;
                        if (thisTag == otherTag)
                        {
                            if (this is ActualIds actualIds)
                            {
                                if (obj is ActualIds otherIds)
                                {
                                    return HashCompare.GenericEqualityERIntrinsic(actualIds.item, otherIds.item);
                                }
                                return true;
                            }
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }
            public sealed override bool Equals(object obj)
            {
                if (obj is ActualLastActivitiesResult other)
                {
                    return Equals(other);
                }
                return false;
            }
            [CompilerGenerated]
            [SpecialName]
            internal class ActualIdsDebugView
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal ActualIds _obj;
                [global::System.Diagnostics.DebuggerNonUserCode]
                public ActualIdsDebugView(ActualIds obj)
                {
                    _obj = obj;
                }
                [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                [global::System.Diagnostics.DebuggerNonUserCode]
                public int[] Item
                {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }
            }
            [CompilerGenerated]
            [SpecialName]
            internal class CycleDetectedDebugView
            {
                [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal _CycleDetected _obj;
                [global::System.Diagnostics.DebuggerNonUserCode]
                public CycleDetectedDebugView(_CycleDetected obj)
                {
                    _obj = obj;
                }
            }
        }
        /// <summary>
        /// The predicate for ArrayModule.Filter over a project's decoded candidates. It keeps a
        /// candidate whose XER id is in the set of actual last activities from
        /// getActualLastActivities.
        /// </summary>
        [global::System.Serializable]
        [CompilerGenerated]
        internal sealed class ActualIdFilter : FSharpFunc<CatalogLastActivityInfo, bool>
        {
            /// <summary>
            /// Built from the ActualIds array, so each test is a hashed lookup instead of a scan of
            /// the array.
            /// </summary>
            public HashSet<int> actualLastActIds;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ActualIdFilter(HashSet<int> actualLastActIds)
            {
                this.actualLastActIds = actualLastActIds;
            }
            public override bool Invoke(CatalogLastActivityInfo candidate)
            {
                return actualLastActIds.Contains(candidate.XerIdValue);
            }
        }
    }
}
