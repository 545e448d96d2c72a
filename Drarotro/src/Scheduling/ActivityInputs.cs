using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;


namespace Drarotro.Scheduling
{
  /// <summary>
  /// Holds one activity's scheduling inputs as nine plain fields, with several fields packing more
  /// than one value into bit ranges. Equality, ordering and hashing all use the raw field values,
  /// so two instances match only when every packed bit matches.
  /// </summary>
  [Serializable]
  public sealed class ActivityInputs : IEquatable<ActivityInputs>, IComparable<ActivityInputs>, IComparable
  {
    internal Int32 ActivityId;
    public Int32 CalendarIdValue;
    /// <summary>
    /// Low 3 bits hold the ActivityType, and the bits above them hold the predecessor offset (see
    /// PredsOffset and GetPredsOffsetActivityType).
    /// </summary>
    public Int32 PredsOffsetAndActivityType;
    internal Int32 SuccessorsOffsetValue;
    /// <summary>
    /// Bit 31 is the exists flag, bits 3 to 30 hold the constraint date, and the low 3 bits hold
    /// the constraint type.
    /// </summary>
    public Int32 ExistsAndConstraintValue;
    public Int32 RemainingDurationValue;
    /// <summary>
    /// Int32.MaxValue in ActualStartValue or ActualFinishValue means no actual date; isStarted and
    /// isFinished test for that.
    /// </summary>
    public Int32 ActualStartValue;
    public Int32 ActualFinishValue;
    /// <summary>
    /// Bit 0 is HasSuspension, bit 1 is HasExternalEarlyStart and bit 2 is IsConstrained; the other
    /// bits are not read here.
    /// </summary>
    public Byte FlagsValue;

    public Int32 id => ActivityId;

    public Int32 calendarId { get => CalendarIdValue; set => CalendarIdValue = value; }

    public Int32 predsOffset_activityType { get => PredsOffsetAndActivityType; set => PredsOffsetAndActivityType = value; }

    public Int32 succsOffset => SuccessorsOffsetValue;

    public Int32 exists_activityConstraint { get => ExistsAndConstraintValue; set => ExistsAndConstraintValue = value; }

    public Int32 remainingDuration { get => RemainingDurationValue; set => RemainingDurationValue = value; }

    public Int32 actualStart { get => ActualStartValue; set => ActualStartValue = value; }

    public Int32 actualFinish { get => ActualFinishValue; set => ActualFinishValue = value; }

    public Byte hasSuspension_hasExternalEarlyStart_isConstrained { get => FlagsValue; set => FlagsValue = value; }

    public ActivityInputs(Int32 id, Int32 calendarId, Int32 predsOffset_activityType, Int32 succsOffset, Int32 exists_activityConstraint, Int32 remainingDuration, Int32 actualStart, Int32 actualFinish, Byte hasSuspension_hasExternalEarlyStart_isConstrained)
    {
      ActivityId = id;
      CalendarIdValue = calendarId;
      PredsOffsetAndActivityType = predsOffset_activityType;
      SuccessorsOffsetValue = succsOffset;
      ExistsAndConstraintValue = exists_activityConstraint;
      RemainingDurationValue = remainingDuration;
      ActualStartValue = actualStart;
      ActualFinishValue = actualFinish;
      FlagsValue = hasSuspension_hasExternalEarlyStart_isConstrained;
    }

    /// <summary>
    /// Formats through F# structured printing ("%+A"), so the text lists the record's fields, not
    /// the packed sub-values.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ActivityInputs, string>>(new PrintfFormat<FSharpFunc<ActivityInputs, string>, Unit, string, string, ActivityInputs>("%+A")).Invoke(this);

    /// <summary>
    /// A null argument sorts before this instance. Otherwise fields are compared in declaration
    /// order and the first difference decides. For example, ids 4 and 9 give a negative result
    /// whatever the calendars are.
    /// </summary>
    public Int32 CompareTo(ActivityInputs obj)
    {
      if (obj is null)
        return 1;
      Int32 result = ActivityId.CompareTo(obj.ActivityId);
      if (result != 0)
        return result;
      result = CalendarIdValue.CompareTo(obj.CalendarIdValue);
      if (result != 0)
        return result;
      result = PredsOffsetAndActivityType.CompareTo(obj.PredsOffsetAndActivityType);
      if (result != 0)
        return result;
      result = SuccessorsOffsetValue.CompareTo(obj.SuccessorsOffsetValue);
      if (result != 0)
        return result;
      result = ExistsAndConstraintValue.CompareTo(obj.ExistsAndConstraintValue);
      if (result != 0)
        return result;
      result = RemainingDurationValue.CompareTo(obj.RemainingDurationValue);
      if (result != 0)
        return result;
      result = ActualStartValue.CompareTo(obj.ActualStartValue);
      if (result != 0)
        return result;
      result = ActualFinishValue.CompareTo(obj.ActualFinishValue);
      if (result != 0)
        return result;
      return ((Int32)FlagsValue).CompareTo((Int32)obj.FlagsValue);
    }

    /// <summary>
    /// Any argument that is not an ActivityInputs makes the cast throw InvalidCastException; a null
    /// reference reaches the typed overload and returns 1.
    /// </summary>
    public Int32 CompareTo(Object obj) => CompareTo((ActivityInputs)obj);

    /// <summary>
    /// Folds the same nine fields that Equals checks, in reverse declaration order, so equal
    /// instances hash alike. Each step shifts the running hash, adds one field and a fixed
    /// constant, and lets the arithmetic wrap.
    /// </summary>
    public override Int32 GetHashCode()
    {
      Int32 hash = 0;
      hash = -1640531527 + (FlagsValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (ActualFinishValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (ActualStartValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (RemainingDurationValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (ExistsAndConstraintValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (SuccessorsOffsetValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (PredsOffsetAndActivityType + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (CalendarIdValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (ActivityId + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Setting false clears only bit 31, so the constraint date and type survive a later Exists =
    /// true.
    /// </summary>
    public Boolean Exists { get => (exists_activityConstraint & Int32.MinValue) != 0; set => exists_activityConstraint = value ? exists_activityConstraint | Int32.MinValue : exists_activityConstraint & Int32.MaxValue; }

    /// <summary>
    /// Runs the same bit test as the Exists getter, so the two always agree for activities.
    /// </summary>
    public Boolean Active => (exists_activityConstraint & Int32.MinValue) != 0;

    /// <summary>
    /// Mask 254 clears only bit 0 and leaves the other flag bits unchanged; HasExternalEarlyStart
    /// does the same with bit 1 and mask 253.
    /// </summary>
    public Boolean HasSuspension { get => (hasSuspension_hasExternalEarlyStart_isConstrained & 1) != 0; set => hasSuspension_hasExternalEarlyStart_isConstrained = (Byte)(value ? hasSuspension_hasExternalEarlyStart_isConstrained | 1 : hasSuspension_hasExternalEarlyStart_isConstrained & 254); }

    public Boolean HasExternalEarlyStart { get => (hasSuspension_hasExternalEarlyStart_isConstrained & 2) != 0; set => hasSuspension_hasExternalEarlyStart_isConstrained = (Byte)(value ? hasSuspension_hasExternalEarlyStart_isConstrained | 2 : hasSuspension_hasExternalEarlyStart_isConstrained & 253); }

    /// <summary>
    /// Has no setter; the ConstraintType setter and SetExistsAndCalculationConstraint keep this bit
    /// in line with the constraint type.
    /// </summary>
    public Boolean IsConstrained => (hasSuspension_hasExternalEarlyStart_isConstrained & 4) != 0;

    /// <summary>
    /// For example, actualStart = 120 is started, while Int32.MaxValue means not yet started.
    /// </summary>
    public Boolean isStarted => actualStart < Int32.MaxValue;

    public Boolean isFinished => actualFinish < Int32.MaxValue;

    /// <summary>
    /// Whether the engine schedules this activity: it exists and is neither level of effort nor
    /// WBS summary (the ScheduleInputs builder leaves those out of the links).
    /// </summary>
    public Boolean isComputableActivity => Exists && ActivityType != ActivityType.LevelOfEffort && ActivityType != ActivityType.WbsSummary;

    /// <summary>
    /// Arithmetic shift removes the 3 type bits. For example, a packed value of 43 (binary 101011)
    /// gives offset 5, and ActivityType reads its type as 3.
    /// </summary>
    public Int32 PredsOffset => (predsOffset_activityType >> 3);

    /// <summary>
    /// The setter clears the low 3 bits with mask -8 and adds the new value. Only values 0 to 7
    /// leave the offset bits untouched.
    /// </summary>
    public ActivityType ActivityType { get => (ActivityType)(predsOffset_activityType & 7); set => predsOffset_activityType = (predsOffset_activityType & -8) + (Int32)value; }

    public ActivityConstraintType ConstraintType
    {
      get
      {
        return (ActivityConstraintType)(exists_activityConstraint & 7);
      }

      set
      {
        // Replaces the low 3 bits and keeps the exists flag and date. The next line then sets flag
        // bit 2 exactly when the new type is nonzero, so IsConstrained follows the type.
        exists_activityConstraint = (exists_activityConstraint & -8) | (Int32)value;
        hasSuspension_hasExternalEarlyStart_isConstrained = value != 0 ? (Byte)(hasSuspension_hasExternalEarlyStart_isConstrained | 4) : (Byte)(hasSuspension_hasExternalEarlyStart_isConstrained & 251);
      }
    }

    /// <summary>
    /// The getter drops the sign bit before shifting, so the exists flag never shows up as a
    /// negative date. The setter keeps bit 31 and the low 3 bits (mask -2147483641) and puts the
    /// date above them. Dates must fit in 28 bits to leave the exists bit alone. Example: exists,
    /// type 2, date 100 gives Int32.MinValue | 800 | 2.
    /// </summary>
    public Int32 ConstraintDate { get => (exists_activityConstraint & Int32.MaxValue) >> 3; set => exists_activityConstraint = (value << 3) | (exists_activityConstraint & -2147483641); }

    /// <summary>
    /// Overwrites the whole field. calculationConstraint is expected in the GetActivityConstraint
    /// layout, with bit 31 clear, and IsConstrained is then derived from its low 3 bits.
    /// </summary>
    public void SetExistsAndCalculationConstraint(Boolean exists, Int32 calculationConstraint)
    {
      exists_activityConstraint = (exists ? Int32.MinValue : 0) | calculationConstraint;
      hasSuspension_hasExternalEarlyStart_isConstrained = (calculationConstraint & 7) > 0 ? (Byte)(hasSuspension_hasExternalEarlyStart_isConstrained | 4) : (Byte)(hasSuspension_hasExternalEarlyStart_isConstrained & 251);
    }

    /// <summary>
    /// Builds the packed value that PredsOffset and ActivityType read back. For example, offset 5
    /// and type 3 give 43.
    /// </summary>
    public static Int32 GetPredsOffsetActivityType(Int32 predOffset, ActivityType activityType) => (predOffset << 3) + (Int32)activityType;

    /// <summary>
    /// Same layout as the low 31 bits of the exists/constraint field. For example, date 100 and
    /// type 2 give 802; SetExistsAndCalculationConstraint adds the exists bit.
    /// </summary>
    public static Int32 GetActivityConstraint(ActivityConstraintType constraintType, Int32 date) => (date << 3) + (Int32)constraintType;

    public static Int32 SizeEstimate => 56;

    /// <summary>
    /// Returns false for null and otherwise compares all nine raw fields, packed bits included.
    /// </summary>
    public Boolean Equals(ActivityInputs obj) =>
      !(obj is null)
      && ActivityId == obj.ActivityId
      && CalendarIdValue == obj.CalendarIdValue
      && PredsOffsetAndActivityType == obj.PredsOffsetAndActivityType
      && SuccessorsOffsetValue == obj.SuccessorsOffsetValue
      && ExistsAndConstraintValue == obj.ExistsAndConstraintValue
      && RemainingDurationValue == obj.RemainingDurationValue
      && ActualStartValue == obj.ActualStartValue
      && ActualFinishValue == obj.ActualFinishValue
      && FlagsValue == obj.FlagsValue;

    public override Boolean Equals(Object obj) => obj is ActivityInputs other && Equals(other);
  }

  /// <summary>
  /// Packs one relationship into two ints. PackedFlags holds bit 31 exists, bit 30 ignored, bit 29
  /// hasLag, bit 28 unused, bit 27 isFinal, bits 25 and 26 the relationship type, and bits 0 to 24
  /// the Id.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("id = {Id}, active = {Active}, exists = {Exists}, ignored = {Ignored}, hasLag = {HasLag}, relatedId = {RelatedActivityId}, relType = {RelType}")]
  public struct RelationshipInputs : IEquatable<RelationshipInputs>, IComparable<RelationshipInputs>, IComparable
  {
    public Int32 PackedFlags;
    internal Int32 RelatedActivityIdValue;

    public Int32 exists_ignored_hasLag_unused_isFinal_relType_id { get => PackedFlags; set => PackedFlags = value; }

    public Int32 relatedId => RelatedActivityIdValue;

    public RelationshipInputs(Int32 exists_ignored_hasLag_unused_isFinal_relType_id, Int32 relatedId)
    {
      PackedFlags = exists_ignored_hasLag_unused_isFinal_relType_id;
      RelatedActivityIdValue = relatedId;
    }

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RelationshipInputs, string>>(new PrintfFormat<FSharpFunc<RelationshipInputs, string>, Unit, string, string, RelationshipInputs>("%+A")).Invoke(this);

    /// <summary>
    /// Compares PackedFlags as a signed int first. Because exists is the sign bit, existing
    /// relationships sort before non-existing ones; then flags, type and Id decide, and only then
    /// the related activity id.
    /// </summary>
    public Int32 CompareTo(RelationshipInputs obj)
    {
      Int32 result = PackedFlags.CompareTo(obj.PackedFlags);
      if (result != 0)
        return result;
      return RelatedActivityIdValue.CompareTo(obj.RelatedActivityIdValue);
    }

    /// <summary>
    /// Unboxing a null argument throws NullReferenceException, and a boxed value of another type
    /// throws InvalidCastException.
    /// </summary>
    public Int32 CompareTo(Object obj) => CompareTo((RelationshipInputs)obj);

    public override Int32 GetHashCode()
    {
      Int32 hash = 0;
      hash = -1640531527 + (RelatedActivityIdValue + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (PackedFlags + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Masks the top two bits and requires the pattern 10, so the relationship counts as active
    /// only when it exists and is not ignored.
    /// </summary>
    public Boolean Active => (exists_ignored_hasLag_unused_isFinal_relType_id & -1073741824) == Int32.MinValue;

    public Boolean Exists { get => (exists_ignored_hasLag_unused_isFinal_relType_id & Int32.MinValue) != 0; set => exists_ignored_hasLag_unused_isFinal_relType_id = value ? exists_ignored_hasLag_unused_isFinal_relType_id | Int32.MinValue : exists_ignored_hasLag_unused_isFinal_relType_id & Int32.MaxValue; }

    public Boolean Ignored { get => (exists_ignored_hasLag_unused_isFinal_relType_id & 1073741824) != 0; set => exists_ignored_hasLag_unused_isFinal_relType_id = value ? exists_ignored_hasLag_unused_isFinal_relType_id | 1073741824 : exists_ignored_hasLag_unused_isFinal_relType_id & -1073741825; }

    public Boolean HasLag { get => (exists_ignored_hasLag_unused_isFinal_relType_id & 536870912) != 0; set => exists_ignored_hasLag_unused_isFinal_relType_id = value ? exists_ignored_hasLag_unused_isFinal_relType_id | 536870912 : exists_ignored_hasLag_unused_isFinal_relType_id & -536870913; }

    public Boolean __Unused { get => (exists_ignored_hasLag_unused_isFinal_relType_id & 268435456) != 0; set => exists_ignored_hasLag_unused_isFinal_relType_id = value ? exists_ignored_hasLag_unused_isFinal_relType_id | 268435456 : exists_ignored_hasLag_unused_isFinal_relType_id & -268435457; }

    public Boolean IsFinal { get => (exists_ignored_hasLag_unused_isFinal_relType_id & 134217728) != 0; set => exists_ignored_hasLag_unused_isFinal_relType_id = value ? exists_ignored_hasLag_unused_isFinal_relType_id | 134217728 : exists_ignored_hasLag_unused_isFinal_relType_id & -134217729; }

    /// <summary>
    /// Two bits at 25 and 26. The setter clears them with mask -100663297 before OR-ing in the
    /// value, so only values 0 to 3 leave IsFinal and the other flags untouched.
    /// </summary>
    public RelationshipType RelType { get => (RelationshipType)((exists_ignored_hasLag_unused_isFinal_relType_id >> 25) & 3); set => exists_ignored_hasLag_unused_isFinal_relType_id = (((Int32)value << 25) | (exists_ignored_hasLag_unused_isFinal_relType_id & -100663297)); }

    /// <summary>
    /// Mask 33554431 keeps the low 25 bits, so ids range from 0 to 33554431.
    /// </summary>
    public Int32 Id => (exists_ignored_hasLag_unused_isFinal_relType_id & 33554431);

    public Int32 RelatedActivityId => relatedId;

    /// <summary>
    /// Uses addition, so the fields stay separate only when relType is 0 to 3 and id fits in 25
    /// bits. The unused bit 28 is always left clear. Example: exists, hasLag, type 1, id 7 gives
    /// Int32.MinValue + 536870912 + 33554432 + 7.
    /// </summary>
    public static Int32 GetExistsIgnoredHasLagIsFinalRelTypeId(Boolean exists, Boolean ignored, Boolean hasLag, Boolean isFinal, RelationshipType relType, Int32 id) => (exists ? Int32.MinValue : 0) + (ignored ? 1073741824 : 0) + (hasLag ? 536870912 : 0) + (isFinal ? 134217728 : 0) + ((Int32)relType << 25) + id;

    public Boolean Equals(RelationshipInputs obj) => exists_ignored_hasLag_unused_isFinal_relType_id == obj.exists_ignored_hasLag_unused_isFinal_relType_id && relatedId == obj.relatedId;

    public override Boolean Equals(Object obj) => obj is RelationshipInputs && Equals((RelationshipInputs)obj);
  }

  /// <summary>
  /// A two-case union whose cases are told apart only by tag: 0 for P6 and 1 for SDA. The static
  /// properties return the two shared instances.
  /// </summary>
  [Serializable]
  [RequireQualifiedAccess]
  public sealed class ForwardPassMode : IEquatable<ForwardPassMode>, IComparable<ForwardPassMode>, IComparable
  {
    internal readonly Int32 tag;
    internal static readonly ForwardPassMode P6Instance = new ForwardPassMode(0);
    internal static readonly ForwardPassMode SdaInstance = new ForwardPassMode(1);

    internal ForwardPassMode(Int32 tag)
    {
      this.tag = tag;
    }

    public static ForwardPassMode P6 => P6Instance;

    public Boolean IsP6 => Tag == 0;

    public static ForwardPassMode SDA => SdaInstance;

    public Boolean IsSDA => Tag == 1;

    public Int32 Tag => tag;

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ForwardPassMode, string>>(new PrintfFormat<FSharpFunc<ForwardPassMode, string>, Unit, string, string, ForwardPassMode>("%+A")).Invoke(this);

    public Int32 CompareTo(ForwardPassMode obj)
    {
      if (obj is null)
        return 1;
      // Orders by tag difference, so P6 sorts before SDA, and null sorts before both.
      return tag == obj.tag ? 0 : tag - obj.tag;
    }

    public Int32 CompareTo(Object obj) => CompareTo((ForwardPassMode)obj);

    public override Int32 GetHashCode() => tag;

    public Boolean Equals(ForwardPassMode obj) => !(obj is null) && tag == obj.tag;

    /// <summary>
    /// The comparer argument is ignored here and in the matching Equals overload; both use the tag
    /// alone.
    /// </summary>
    public Int32 GetHashCode(System.Collections.IEqualityComparer comp) => tag;

    public Boolean Equals(Object obj, System.Collections.IEqualityComparer comp) => obj is ForwardPassMode other && tag == other.tag;

    public override Boolean Equals(Object obj) => obj is ForwardPassMode other && Equals(other);
  }
}
