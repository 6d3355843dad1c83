/*
 * Outcome of a synchronization: an id, a date and any error text.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class SynchronizationStatus {
        public Guid Id { get; set; }
        public DateTime Date { get; set; }
        public string Error { get; set; }
    }
}
