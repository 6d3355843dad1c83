/*
 * Stored test result: a Guid key and its content text.
 */
namespace SELDANOR.Tasks.Tester.DAL
{
    using System;
    
    public partial class TestResult
    {
        public System.Guid Id { get; set; }
        public string Content { get; set; }
    }
}
