/*
 * Identifies a user by username and email; UserIdentityType defaults to ActiveDirectory, value 0,
 * when it is not set.
 */
using System;

namespace SELDANOR.Platform.Entities.ActivityTracker
{
    public enum UserIdentityTypes
    {
        ActiveDirectory = 0,
        Local = 1
    }

    public class UserIdentity
    {
        public Guid Id { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Set independently of UserIdentityType.
        /// </summary>
        public bool IsInActiveDirectory { get; set; }
        public string Email { get; set; }
        public UserIdentityTypes UserIdentityType { get; set; }
    }
}
