/*
 * Response returning one Order or a list, plus the inherited status code and message.
 */
using System.Collections.Generic;

namespace CalmeRex.PathLab.DTO
{
    public class OrderResponseObject : ResponseObject
    {
        public Order Order { get; set; }
        public List<Order> Orders { get; set; }
        public OrderResponseObject()
        {

        }
    }
}
