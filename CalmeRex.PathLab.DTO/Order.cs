/*
 * Serializable order that links a User and an Area to its line items and uploaded reports. It also
 * holds a total amount, two address lines, a payment mode and a completion flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class Order
    {
        [DataMember]
        public long ID { get; set; }
        /// <summary>
        /// The order date travels as a string, so its format is whatever the producer writes.
        /// </summary>
        [DataMember]
        public String OrderDate { get; set; }
        [DataMember]
        public User User { get; set; }
        [DataMember]
        public Area Area { get; set; }
        [DataMember]
        public decimal OrderAmount { get; set; }
        /// <summary>
        /// IsOrderCompleted -- tells about Order completion status.
        /// </summary>
        [DataMember]
        public bool IsOrderCompleted { get; set; }
        [DataMember]
        public String Address1 { get; set; }
        [DataMember]
        public String Address2 { get; set; }
        [DataMember]
        public String PaymentMode { get; set; }
        /// <summary>
        /// Each OrderDetail carries its own Amount, and nothing here keeps OrderAmount equal to
        /// their sum.
        /// </summary>
        [DataMember]
        public List<OrderDetail> OrderDetails { get; set; }
        /// <summary>
        /// Reports - Reports uploaded for this order.
        /// </summary>
        [DataMember]
        public List<PathReportItem> Reports { get; set; }
    }
}
