namespace SELDANOR.Common.Time
{
    /// <summary>
    /// Quarters of a year, numbered as QuarterHelper computes them: (month - 1) / 3 + 1.
    /// </summary>
    public enum Quarter
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4
    }
}
