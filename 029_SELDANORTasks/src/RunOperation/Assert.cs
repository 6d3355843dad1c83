using System;
using System.Drawing;

namespace SELDANOR.Tasks.RunOperation
{
    public enum Status
    {
        NONE,
        SUCCEEDED,
        FAILED
    }

    /// <summary>
    /// Run-time assertion of an operation: what was expected, what came out, and the verdict.
    /// </summary>
    public class Assert
    {
        public string ExpectedResult { get; set; }

        public string ActualResult { get; set; }

        public Status Status { get; set; }

        public KnownColor BackgroundColor { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string OperationName { get; set; }

        /// <summary>
        /// Query whose result is the expected result.
        /// </summary>
        public Calls.DatabaseCall DatabaseCall { get; set; }

        public CleanUp CleanUp { get; set; }

        public AssertSettings Settings { get; set; }

        public VerifyEquality VerifyEquality { get; set; }
    }

    public class AssertSettings
    {
        public bool DeleteGeneratedFiles { get; set; }
    }

    /// <summary>
    /// Query run after the verification to undo what the operation did.
    /// </summary>
    public class CleanUp
    {
        public Calls.DatabaseCall DatabaseCall { get; set; }
    }

    public class VerifyEquality
    {
        public string ExpectedResult { get; set; }
    }

    public class Responsible
    {
        public Responsible(string fullName, string email)
        {
            FullName = fullName;
            Email = email;
        }

        public string FullName { get; set; }

        public string Email { get; set; }
    }
}
