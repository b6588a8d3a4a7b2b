/*
 * Shapes a permission for a tree view: the source PermissionDto under Data, display fields,
 * enable, open and checked flags, and nested child models of the same type.
 */
using System.Collections.Generic;
using Common.Frame.Dtos.Account;

namespace Common.Frame.Models.Account
{
    public class PermissionModel
    {
        public PermissionDto Data { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Target { get; set; }
        public bool Enable { get; set; }
        public bool Open { get; set; }
        public bool Checked { get; set; }
        public IEnumerable<PermissionModel> Children { get; set; }
    }
}
