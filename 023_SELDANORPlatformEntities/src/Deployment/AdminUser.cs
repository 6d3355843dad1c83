namespace SELDANOR.Platform.Entities.Deployment
{
    public class AdminUser
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
    }
}
