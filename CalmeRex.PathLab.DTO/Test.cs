/*
 * Serializable lab test with a code, name and description, pre-test and storage text, Rate,
 * Discount, delivery timeline, visibility and keyword.
 */
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class Test
    {
        [DataMember]
        public long ID { get; set; }
        /// <summary>
        /// Package.Tests also holds Test items, so filled objects can refer to each other in both
        /// directions.
        /// </summary>
        [DataMember]
        public Package Package { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string PreTestInfo { get; set; }
        [DataMember]
        public string StorageGuideline { get; set; }
        [DataMember]
        public decimal Rate { get; set; }
        [DataMember]
        public decimal Discount { get; set; }
        [DataMember]
        public string ReportDeliveryTimeline { get; set; }
        [DataMember]
        public bool IsVisible { get; set; }
        /// <summary>
        /// The creation time is text here, unlike LookupItem.CreatedOn, which is a DateTime.
        /// </summary>
        [DataMember]
        public string CreatedOn { get; set; }
        [DataMember]
        public string Keyword { get; set; }
    }
}
