/*
 * Carries a password change request with the original and new passwords.
 */
namespace Common.Frame.Models.Account
{
    public class UserPasswordModel
    {
        public string PasswordOrigin { get; set; }
        public string PasswordNew { get; set; }
    }
}
