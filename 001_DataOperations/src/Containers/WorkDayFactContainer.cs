/*
 * Records what actually happened on one date: nullable start and end, late and early spans, and
 * whether the day is undetermined.
 */
using System;

namespace DataOperations.Containers
{
    public class WorkDayFactContainer
    {
        public DateTime Date { get; set; }
        public DateTime? StartFact { get; set; }
        public DateTime? EndFact { get; set; }
        public TimeSpan? Late { get; set; }
        public TimeSpan? Early { get; set; }
        public bool IsUndetermind { get; set; }
    }
}
