/*
 * An admin account with name, login, username, password and email, listed on an Action in
 * UsersToLogin or UsersToKeep.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class AdminUser
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Login { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
    }
}
