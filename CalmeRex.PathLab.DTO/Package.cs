/*
 * Serializable test package with short and long descriptions, a Rate and a Discount, visibility
 * and featured flags, a Keyword and its list of Test items.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class Package
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string LongDescription { get; set; }
        [DataMember]
        public decimal Rate { get; set; }
        [DataMember]
        public decimal Discount { get; set; }
        [DataMember]
        public bool IsVisible { get; set; }
        [DataMember]
        public bool IsFeaturedPackage { get; set; }
        [DataMember]
        public string CreatedOn { get; set; }
        [DataMember]
        public string Keyword { get; set; }
        /// <summary>
        /// Each Test also has a Package property, so a filled package and its tests can refer to
        /// each other.
        /// </summary>
        [DataMember]
        public List<Test> Tests { get; set; }
    }
}
