/*
 * Models a user account: login credentials, personal and contact details, online and system flags,
 * links to roles through UserRoleEntity rows, and the user's request log entries.
 */
using Common.Service.Entities;
using System;
using System.Collections.Generic;

namespace Common.Frame.Entities.Account
{
    public class UserEntity : AuditEntity
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Nick { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// Nullable, so a user may have no birthday recorded.
        /// </summary>
        public DateTime? Birthday { get; set; }
        public string Phone { get; set; }
        public string Mail { get; set; }
        public string QQ { get; set; }
        public string Weixin { get; set; }
        public string Avatar { get; set; }
        public bool Is_Online { get; set; }
        public bool Is_System { get; set; }

        public virtual ICollection<UserRoleEntity> UserRoles { get; set; }
        public virtual ICollection<UserLogEntity> UserLogs { get; set; }
    }
}
