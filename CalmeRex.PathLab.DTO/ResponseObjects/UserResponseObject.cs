/*
 * Response returning a User or a list of users.
 */
using System.Collections.Generic;
namespace CalmeRex.PathLab.DTO
{
    public class UserResponseObject : ResponseObject
    {
        public User User { get; set; }
        public List<User> Users { get; set; }
    }
}
