/*
 * Records one request made by a user: the controller and action handled, the request URL and
 * token, the response code, user agent and IP address, tied to the user by User_Id.
 */
using Common.Service.Entities;

namespace Common.Frame.Entities.Account
{
    public class UserLogEntity : AuditEntity
    {
        public string User_Id { get; set; }
        public string Controller { get; set; }
        public string Action { get; set; }
        public string Watch { get; set; }
        public string Request_Url { get; set; }
        public string Request_Token { get; set; }
        public string Response_Code { get; set; }
        public string User_Agent { get; set; }
        public string Ip_Address { get; set; }

        public virtual UserEntity User { get; set; }
    }
}
