/*
 * Request carrying a User or a list of users, with credentials set afterwards.
 */
using System.Collections.Generic;

namespace CalmeRex.PathLab.DTO
{
    public class UserRequestObject : RequestObject
    {
        public User User { get; set; }
        public List<User> Users { get; set; }
    }
}
