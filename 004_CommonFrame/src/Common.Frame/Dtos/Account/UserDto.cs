/*
 * User account transfer object with login, profile and contact fields. Birthday is nullable, while
 * IsOnline and IsSystem always carry a value, which matches the required is_online and is_system
 * columns.
 */
using Common.Service.Dtos;
using System;

namespace Common.Frame.Dtos.Account
{
    public class UserDto : AuditDto
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Nick { get; set; }
        public string Gender { get; set; }
        public DateTime? Birthday { get; set; }
        public string Phone { get; set; }
        public string Mail { get; set; }
        public string QQ { get; set; }
        public string Weixin { get; set; }
        public string Avatar { get; set; }
        public bool IsOnline { get; set; }
        public bool IsSystem { get; set; }
    }
}
