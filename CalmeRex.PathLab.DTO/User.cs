/*
 * Serializable user account with mobile number, name, email, UnencryptedPassword, registration
 * date and active flag. It also holds the OTP value and its generation and verification fields.
 */
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class User
    {
        [DataMember]
        public long ID { get; set; }
        [DataMember]
        public string Mobile { get; set; }
        [DataMember]
        public string UnencryptedPassword { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string OTP { get; set; }
        /// <summary>
        /// The OTP and registration timestamps are strings, not DateTime, so comparing them needs
        /// parsing in whatever format the writer used.
        /// </summary>
        [DataMember]
        public string OTPGeneratedOn { get; set; }
        [DataMember]
        public bool IsOTPVerified { get; set; }
        [DataMember]
        public string OTPVerifiedOn { get; set; }
        [DataMember]
        public string RegistrationDate { get; set; }
        [DataMember]
        public bool IsActive { get; set; }
    }
}
