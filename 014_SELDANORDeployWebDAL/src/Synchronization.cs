/*
 * Entity recording a synchronization run by Id and Date, with an Error text.
 */
using System;


namespace SELDANOR.Deploy.Web.DAL
{
    public class Synchronization
    {
        public System.Guid Id { get; set; }
        public System.DateTime Date { get; set; }
        public string Error { get; set; }
    }
}
