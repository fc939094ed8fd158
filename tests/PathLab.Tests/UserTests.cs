/*
 * Checks registration, OTP verification, OTP resending, login and lookup of users by mobile.
 * Request builds a user request for the test API account. Register posts a registration, asserts
 * it succeeded and reads the OTP straight from USERS, so tests can use the value the service
 * generated. Each test uses a fresh mobile from NewMobile, so that rows from other tests and the
 * shared SMS list do not interfere.
 */
using System;
using CalmeRex.PathLab.DTO;
using Xunit;
using static CalmeRex.PathLab.Tests.ServiceFixture;

namespace CalmeRex.PathLab.Tests
{
    [Collection("Service")]
    public class UserTests
    {
        /// <summary>
        /// Password and OTP stay null unless given, as for ResendOTP, which needs only the mobile.
        /// </summary>
        private static UserRequestObject Request(string mobile, string password = null, string otp = null)
        {
            return new UserRequestObject
            {
                APIUserID = ApiUser, APIKey = ApiKey, IPAddress = IP,
                User = new User { Mobile = mobile, Name = "Asha", UnencryptedPassword = password, OTP = otp }
            };
        }

        private static string Register(string mobile)
        {
            Assert.Equal(0, Post<UserResponseObject>("RegisterUser", Request(mobile, "secret")).ResponseCode);
            return (string)Scalar("SELECT OTP FROM USERS WHERE MOBILE='" + mobile + "'");
        }

        [Fact]
        public void RegisterUser_StoresTheUserNotVerifiedWithAnOTPAndAnEncryptedPassword()
        {
            string mobile = NewMobile();

            UserResponseObject response = Post<UserResponseObject>("RegisterUser", Request(mobile, "secret"));

            Assert.Equal(0, response.ResponseCode);
            Assert.False(response.User.IsOTPVerified);
            // The OTP is four digits, and the stored password differs from the plain one.
            Assert.Matches("^[0-9]{4}$", (string)Scalar("SELECT OTP FROM USERS WHERE MOBILE='" + mobile + "'"));
            Assert.NotEqual("secret", Scalar("SELECT PASSWORD FROM USERS WHERE MOBILE='" + mobile + "'"));
        }

        [Fact]
        public void RegisterUser_RegistersAnUnverifiedMobileAgainOnItsOwnRow()
        {
            string mobile = NewMobile();
            Register(mobile);

            Assert.Equal(0, Post<UserResponseObject>("RegisterUser", Request(mobile, "other")).ResponseCode);

            // One row remains and the new password works at login, so registering an unverified
            // mobile again updates its existing row.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM USERS WHERE MOBILE='" + mobile + "'")));
            Assert.Equal(0, Post<UserResponseObject>("UserLogin", Request(mobile, "other")).ResponseCode);
        }

        [Fact]
        public void RegisterUser_RefusesAMobileAlreadyVerified()
        {
            string mobile = NewMobile();
            // Verifying with the real OTP first makes the mobile count as registered.
            Post<UserResponseObject>("VerifyOTP", Request(mobile, otp: Register(mobile)));

            UserResponseObject response = Post<UserResponseObject>("RegisterUser", Request(mobile, "other"));

            Assert.Equal(2, response.ResponseCode);
            // Only the start is checked, so the message may carry more text after it.
            Assert.StartsWith("This mobile number is already registered.", response.ResponseMessage);
        }

        [Fact]
        public void VerifyOTP_VerifiesTheUserWithTheRightOTPOnly()
        {
            string mobile = NewMobile();
            string otp = Register(mobile);

            // Picks 2222 when the real OTP is 1111 and 1111 otherwise, so the guess is always
            // wrong.
            UserResponseObject wrong = Post<UserResponseObject>("VerifyOTP", Request(mobile, otp: otp == "1111" ? "2222" : "1111"));
            UserResponseObject right = Post<UserResponseObject>("VerifyOTP", Request(mobile, otp: otp));

            Assert.Equal("Invalid OTP. Please try again.", wrong.ResponseMessage);
            Assert.Equal(0, right.ResponseCode);
            Assert.True(Convert.ToBoolean(Scalar("SELECT ISOTPVERIFIED FROM USERS WHERE MOBILE='" + mobile + "'")));
        }

        [Fact]
        public void VerifyOTP_RefusesAnOTPPastItsTimeOrItsAttemptsUntilANewOneIsSent()
        {
            string late = NewMobile(), guessed = NewMobile();
            string lateOTP = Register(late), guessedOTP = Register(guessed);
            // Moving the generation time back to a fixed earlier value makes this OTP count as
            // expired.
            Scalar("UPDATE USERS SET OTPGENERATEDON='2026-01-01 10:00:00' WHERE MOBILE='" + late + "'");
            // Five wrong guesses are enough for the right OTP to be refused later with the same
            // expired message as a timed-out one.
            for (int i = 0; i < 5; i++)
            {
                Post<UserResponseObject>("VerifyOTP", Request(guessed, otp: guessedOTP == "1111" ? "2222" : "1111"));
            }

            Assert.Equal("OTP has expired. Please request a new OTP.", Post<UserResponseObject>("VerifyOTP", Request(late, otp: lateOTP)).ResponseMessage);
            Assert.Equal("OTP has expired. Please request a new OTP.", Post<UserResponseObject>("VerifyOTP", Request(guessed, otp: guessedOTP)).ResponseMessage);

            // The resend issues a new OTP with a fresh generation time, which is then accepted.
            Post<UserResponseObject>("ResendOTP", Request(late));
            string newOTP = (string)Scalar("SELECT OTP FROM USERS WHERE MOBILE='" + late + "'");
            Assert.Equal(0, Post<UserResponseObject>("VerifyOTP", Request(late, otp: newOTP)).ResponseCode);
        }

        [Fact]
        public void ResendOTP_SendsTheOTPBySMS()
        {
            string mobile = NewMobile();
            Register(mobile);

            UserResponseObject response = Post<UserResponseObject>("ResendOTP", Request(mobile));

            // The OTP is read after the resend, because the SMS must carry the current value.
            string otp = (string)Scalar("SELECT OTP FROM USERS WHERE MOBILE='" + mobile + "'");
            Assert.Equal(0, response.ResponseCode);
            Assert.Contains(mobile + ": OTP to verify your mobile is " + otp, SentSMS());
        }

        [Fact]
        public void UserLogin_AcceptsTheRightPasswordOnly()
        {
            string mobile = NewMobile();
            Register(mobile);

            UserResponseObject right = Post<UserResponseObject>("UserLogin", Request(mobile, "secret"));
            // This differs only in case, so its refusal shows that passwords are compared
            // case-sensitively.
            UserResponseObject wrong = Post<UserResponseObject>("UserLogin", Request(mobile, "Secret"));

            Assert.Equal(0, right.ResponseCode);
            Assert.Equal(mobile, right.User.Mobile);
            Assert.True(right.User.ID > 0);
            Assert.Equal(2, wrong.ResponseCode);
            Assert.Equal("Invalid Mobile Number or Password.", wrong.ResponseMessage);
            // A deleted user is refused even with the right password.
            Scalar("UPDATE USERS SET ISDELETED=1 WHERE MOBILE='" + mobile + "'");
            Assert.Equal(2, Post<UserResponseObject>("UserLogin", Request(mobile, "secret")).ResponseCode);
        }

        [Fact]
        public void GetUserByMobile_AnswersTheUser()
        {
            string mobile = NewMobile();
            Register(mobile);

            // The mobile goes in the path after the account's user and key.
            UserResponseObject response = Get<UserResponseObject>("GetUserByMobile/" + Account + "/" + mobile);

            Assert.Equal(0, response.ResponseCode);
            Assert.Equal("Asha", response.User.Name);
        }
    }
}
