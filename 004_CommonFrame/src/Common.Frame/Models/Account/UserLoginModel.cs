/*
 * Carries login input: username and password plus a captcha flag, cache key and code.
 */
namespace Common.Frame.Models.Account
{
    public class UserLoginModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool EnableCaptcha { get; set; }
        public string CacheKey { get; set; }
        public string CaptchaCode { get; set; }
    }
}
