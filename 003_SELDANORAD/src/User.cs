/*
 * Carries the three attributes that GetUsers reads for each directory user.
 */
namespace SELDANOR.AD
{
    public class User
    {
        public string SamAccountName { get; set; }

        public string Email { get; set; }

        public string Description { get; set; }
    }
}
