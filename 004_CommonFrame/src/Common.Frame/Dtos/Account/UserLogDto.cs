/*
 * Log entry for one request tied to a UserId. It holds the controller, action, URL, token,
 * response code, agent and IP, with Username beside the Id.
 */
using Common.Service.Dtos;

namespace Common.Frame.Dtos.Account
{
    public class UserLogDto : AuditDto
    {
        public string UserId { get; set; }
        public string Controller { get; set; }
        public string Action { get; set; }
        public string Watch { get; set; }
        public string RequestUrl { get; set; }
        public string RequestToken { get; set; }
        public string ResponseCode { get; set; }
        public string UserAgent { get; set; }
        public string IpAddress { get; set; }
        public string Username { get; set; }
    }
}
