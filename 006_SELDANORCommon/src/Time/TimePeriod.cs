/*
 * Models a span between two instants and classifies how another span lies relative to it. EndDate
 * is the stored value and Span is derived from it, so changing StartDate keeps the end while
 * setting Span moves the end. All comparisons include both ends unless Intersects is asked to be
 * strict.
 */
using System;

namespace SELDANOR.Common.Time
{
    public class TimePeriod
    {
        /// <summary>
        /// Unlike the two-date constructor, this one does not swap a negative span, so EndDate can
        /// end up before StartDate.
        /// </summary>
        public TimePeriod(DateTime startDate, TimeSpan timeSpan)
        {
            this.StartDate = startDate;
            // Sets EndDate through the Span setter, which needs StartDate to be assigned first.
            this.Span = timeSpan;
        }

        public TimePeriod(DateTime startDate, DateTime endDate)
        {
            // Reversed dates are swapped, so StartDate never follows EndDate.
            if (startDate > endDate)
            {
                DateTime tempDate = startDate;
                startDate = endDate;
                endDate = tempDate;
            }

            this.StartDate = startDate;
            this.EndDate = endDate;
        }

        public DateTime StartDate { get; set; }

        public TimeSpan Span
        {
            get
            {
                return this.EndDate.Subtract(this.StartDate);
            }
            set
            {
                this.EndDate = this.StartDate.Add(value);
            }
        }

        public DateTime EndDate { get; private set; }

        public bool Intersects(TimePeriod timePeriod, bool isStrict = false)
        {
            // strict: StartZuerst < EndeDanach && StartDanach < EndeZuerst
            // else: StartZuerst <= EndeDanach && StartDanach <= EndeZuerst
            if (timePeriod == null)
            {
                return false;
            }

            // Non-strict mode counts touching ends: [1,3] and [3,5] intersect, but not in strict
            // mode.
            return isStrict
                ? this.StartDate < timePeriod.EndDate && timePeriod.StartDate < this.EndDate
                : this.StartDate <= timePeriod.EndDate && timePeriod.StartDate <= this.EndDate;
        }

        public bool Intersects(DateTime dateStart, DateTime dateEnd)
        {
            // Always non-strict, and the constructor swaps reversed arguments.
            return Intersects(new TimePeriod(dateStart, dateEnd));
        }

        public bool ContainsDate(DateTime date)
        {
            // startDate <= period.startDate <= endDate
            return (date >= this.StartDate) && (date <= this.EndDate);
        }

        public bool ContainsPeriod(TimePeriod timePeriod)
        {
            if (timePeriod == null)
            {
                return false;
            }

            return ContainsDate(timePeriod.StartDate) && ContainsDate(timePeriod.EndDate);
        }

        /// <summary>
        /// The result describes this period relative to the argument: After means this period lies
        /// entirely after it. The order of the checks decides overlapping cases; this [1,5] against
        /// [5,5] is EndTouching, not Enclosing, because touching is tested first. A null argument
        /// throws NullReferenceException, unlike Intersects.
        /// </summary>
        public TimePeriodRelation GetRelation(TimePeriod timePeriod)
        {
            // period before
            if (timePeriod.EndDate < this.StartDate)
            {
                return TimePeriodRelation.After;
            }

            // period after
            if (timePeriod.StartDate > this.EndDate)
            {
                return TimePeriodRelation.Before;
            }

            // exact match
            if (timePeriod.StartDate == this.StartDate && timePeriod.EndDate == this.EndDate)
            {
                return TimePeriodRelation.ExactMatch;
            }

            // time period end touching at the start
            if (timePeriod.EndDate == this.StartDate)
            {
                return TimePeriodRelation.StartTouching;
            }

            // time period start touching at the end 
            if (this.EndDate == timePeriod.StartDate)
            {
                return TimePeriodRelation.EndTouching;
            }

            // enclosing, enclosing start touching, enclosing end touching
            if (ContainsPeriod(timePeriod))
            {
                // Enclosing means this period contains the argument; a shared start is checked
                // before a shared end.
                if (timePeriod.StartDate == this.StartDate)
                {
                    return TimePeriodRelation.EnclosingStartTouching;
                }

                if (timePeriod.EndDate == this.EndDate)
                {
                    return TimePeriodRelation.EnclosingEndTouching;
                }

                return TimePeriodRelation.Enclosing;
            }

            // Inside means the argument contains this period. For example, this [2,6] against
            // [1,4] has only its start inside, which gives StartInside.
            bool startInside = timePeriod.ContainsDate(this.StartDate);
            bool endInside = timePeriod.ContainsDate(this.EndDate);

            // inside, inside start touching, inside end touching
            if (startInside && endInside)
            {
                if (timePeriod.StartDate == this.StartDate)
                {
                    return TimePeriodRelation.InsideStartTouching;
                }

                if (timePeriod.EndDate == this.EndDate)
                {
                    return TimePeriodRelation.InsideEndTouching;
                }

                return TimePeriodRelation.Inside;
            }

            // start inside
            if (startInside)
            {
                return TimePeriodRelation.StartInside;
            }

            // end inside
            if (endInside)
            {
                return TimePeriodRelation.EndInside;
            }

            // should not be possible!
            throw new InvalidOperationException("Invalid relation");
        }

        public TimePeriodRelation GetRelation(DateTime dateStart, DateTime dateEnd)
        {
            return GetRelation(new TimePeriod(dateStart, dateEnd));
        }
    }
}
