namespace SELDANOR.Common.Time
{
    /// <summary>
    /// How one TimePeriod lies relative to another (TimePeriod.GetRelation).
    /// </summary>
    public enum TimePeriodRelation
    {
        After,
        Before,
        ExactMatch,
        StartTouching,
        EndTouching,
        EnclosingStartTouching,
        EnclosingEndTouching,
        Enclosing,
        InsideStartTouching,
        InsideEndTouching,
        Inside,
        StartInside,
        EndInside
    }
}
