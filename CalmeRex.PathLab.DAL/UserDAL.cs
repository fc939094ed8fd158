/*
 * Handles mobile-number accounts in the USERS table: registration, OTP verification and resend,
 * password login and profile lookup. Each public method queries through the shared ClassSQL
 * instance, branches on clsql.IsSuccess and reads the first returned row; the methods that change
 * rows then write through InsertData. Results come back as a UserResponseObject with ResponseCode
 * 0, and every rejected case is a CustomException carrying a user-facing message. RegisterUser
 * stores an OTP with its generation time, ResendOTP can replace it, and VerifyOTP checks it and
 * marks the row verified; UserLogin reports IsOTPVerified alongside the user.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.DAL
{
    public class UserDAL
    {
        /// <summary>
        /// Shared by every method of this instance; each method reads IsSuccess right after its own
        /// DisplayData or InsertData call, and RegisterUser and UserLogin close its connection in
        /// their finally blocks.
        /// </summary>
        ClassSQL clsql = new ClassSQL();

        public UserResponseObject RegisterUser(UserRequestObject request)
        {
            try
            {

                // NOLOCK reads without waiting on locks held by other transactions, so a row being
                // written at the same moment can be seen before it commits.
                SqlCommand cmd = new SqlCommand("SELECT ISOTPVERIFIED FROM USERS WITH(NOLOCK) WHERE MOBILE=@MOB", clsql.Connection);
                cmd.Parameters.AddWithValue("@MOB", request.User.Mobile);
                DataTable dtResult = clsql.DisplayData(cmd);
               
                // Success here means the mobile already has a row; the branch reads Rows[0] and
                // rejects only a row that is already OTP-verified, so an unverified row falls
                // through and is overwritten below.
                if (clsql.IsSuccess)
                {
                    //Mobile Already Exists
                    if (Convert.ToBoolean(dtResult.Rows[0]["IsOtpVerified"]))
                    {
                        throw new CustomException("This mobile number is already registered. If you have forgotten your password, please click 'Forgot Password' link on Login Page.");
                    }
                }


                // The OTP is created before the write so that this exact value is stored in the
                // row; RegisterUser itself does not send it anywhere.
                string OTP = GenerateOTP();
                
                // Opened only when closed; the finally block closes it again whatever the outcome.
                if (clsql.Connection.State == ConnectionState.Closed)
                {
                    clsql.Connection.Open();
                }
                //Mobile registered but not verified yet: its row is registered again
                cmd = new SqlCommand(clsql.IsSuccess ? "UPDATE USERS SET NAME=@NAME, PASSWORD=@PASS, EMAIL=@EMAIL, ISACTIVE=1, REGISTEREDON=@REG, LASTLOGIN=@LL, ISDELETED=0, OTP=@OTP, OTPGENERATEDON=@OTPGEN, ISOTPVERIFIED=0, OTPATTEMPTS=0 WHERE MOBILE=@MOB"
                    : "INSERT INTO USERS(MOBILE, NAME, PASSWORD, EMAIL, ISACTIVE, REGISTEREDON, LASTLOGIN, ISDELETED, OTP, OTPGENERATEDON, ISOTPVERIFIED) VALUES(@MOB, @NAME, @PASS, @EMAIL, 1, @REG, @LL, 0, @OTP, @OTPGEN, 0)", clsql.Connection);
                // The statement chosen above still reads IsSuccess from the lookup, since no
                // ClassSQL call runs in between: true picks the UPDATE that resets the existing
                // row, including OTPATTEMPTS=0, and false picks the INSERT, which does not set
                // OTPATTEMPTS. Both statements take this same parameter set.
                cmd.Parameters.AddWithValue("@MOB", request.User.Mobile);
                cmd.Parameters.AddWithValue("@NAME", request.User.Name);
                // The password is stored as Encryptor output; UserLogin encrypts the entered
                // password and compares strings, so login succeeds only while Encrypt gives the
                // same text for the same input.
                cmd.Parameters.AddWithValue("@PASS", new Encryptor().Encrypt(request.User.UnencryptedPassword));
                // Email is stored empty at registration; GetUserByMobile returns whatever this
                // column holds.
                cmd.Parameters.AddWithValue("@EMAIL", string.Empty);
                // REGISTEREDON, LASTLOGIN and OTPGENERATEDON come from GetIndianStandardTime, the
                // same clock VerifyOTP uses for its 15-minute check, so the stored and compared
                // times are on one time base.
                cmd.Parameters.AddWithValue("@REG", clsql.GetIndianStandardTime());
                cmd.Parameters.AddWithValue("@LL", clsql.GetIndianStandardTime());
                cmd.Parameters.AddWithValue("@OTP", OTP);
                cmd.Parameters.AddWithValue("@OTPGEN", clsql.GetIndianStandardTime());
                clsql.InsertData(cmd);
                // IsSuccess now reflects the write; on success the plaintext password is blanked
                // before the request's User object is returned in the response.
                if (clsql.IsSuccess)
                {
                    request.User.UnencryptedPassword = string.Empty;
                    request.User.IsOTPVerified = false;

                    return new UserResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "User Registration Successful. Please verify your account from Profile section before placing any order.",
                        User = request.User,
                    };
                }
                else
                {
                    throw new CustomException("Internal error occurred. Unable to register.");

                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                clsql.Connection.Close();
            }
        }

        /// <summary>
        /// Draws four random bytes, reads them as an unsigned 32-bit integer and maps that into
        /// 1111..9998: for example 20000 % 8888 = 2224, and 1111 + 2224 = 3335. The result always
        /// has four digits, and 0000 to 1110 and 9999 never occur.
        /// </summary>
        private static string GenerateOTP()
        {
            byte[] bytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return (1111 + (int)(BitConverter.ToUInt32(bytes, 0) % 8888)).ToString();
        }

        /// <summary>
        /// Confirms the OTP for a non-deleted mobile. The checks run in order: already verified,
        /// then exhausted or stale code, then match. Only a match sets ISOTPVERIFIED and
        /// OTPVERIFIEDON, and a mismatch increments OTPATTEMPTS before throwing.
        /// </summary>
        public UserResponseObject VerifyOTP(UserRequestObject request)
        { 
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT MOBILE, NAME, REGISTEREDON, OTP, OTPGENERATEDON, OTPATTEMPTS, ISOTPVERIFIED FROM USERS WHERE MOBILE=@MOBILE AND ISDELETED=0", clsql.Connection);
                cmd.Parameters.AddWithValue("@MOBILE", request.User.Mobile);
                DataTable dt = clsql.DisplayData(cmd);

                if (clsql.IsSuccess)
                {

                    bool isOTPVerified = Convert.ToBoolean(dt.Rows[0]["IsOTPVerified"]);
                    string OTP = Convert.ToString(dt.Rows[0]["OTP"]);


                    if (isOTPVerified)
                    {
                        throw new CustomException("OTP has already been verified. Please login to continue.");
                    }

                    //An OTP is good for 15 minutes and 5 attempts; ResendOTP sends a new one
                    if (Convert.ToInt32(dt.Rows[0]["OTPATTEMPTS"]) >= 5 || Convert.ToDateTime(dt.Rows[0]["OTPGENERATEDON"]).AddMinutes(15) < clsql.GetIndianStandardTime())
                    {
                        // Example: a code generated at 10:00 plus 15 minutes is 10:15, which is
                        // earlier than a check at 10:16, so it is rejected; once five misses are
                        // recorded, even the right code is rejected here.
                        throw new CustomException("OTP has expired. Please request a new OTP.");
                    }

                    // Plain ordinal string comparison of the submitted code with the stored one; a
                    // null, padded or otherwise different value counts as a miss.
                    if (request.User.OTP == OTP)
                    {

                        if (clsql.Connection.State == ConnectionState.Closed)
                        {
                            clsql.Connection.Open();
                        }

                        cmd = new SqlCommand("UPDATE USERS SET ISOTPVERIFIED=1, OTPVERIFIEDON=@DTM WHERE MOBILE=@MOBILE", clsql.Connection);
                        cmd.Parameters.AddWithValue("@DTM", clsql.GetIndianStandardTime());
                        cmd.Parameters.AddWithValue("@MOBILE", request.User.Mobile);
                        clsql.InsertData(cmd);
                        if(clsql.IsSuccess)
                        {

                            // Built from the row read earlier rather than read again, with
                            // IsActive set to true; ID and Email are not filled in.
                            User user = new User
                            {
                                Mobile = request.User.Mobile,
                                Name = Convert.ToString(dt.Rows[0]["Name"]),
                                RegistrationDate = Convert.ToDateTime(dt.Rows[0]["REGISTEREDON"]).ToString("dd-MM-yyyy"),
                                IsActive = true 
                            };

                            return new UserResponseObject
                            {
                                ResponseCode = 0,
                                ResponseMessage = "OTP verified successfully.",
                                User = user
                            };
                        }
                        else
                        {
                            throw new CustomException("Internal error occurred. Unable to verify OTP.");
                        }

                                        
                    }
                    else
                    {
                        // The miss is recorded before the exception is thrown, so after the fifth
                        // wrong code the next call fails the attempts check even when the code is
                        // correct.
                        cmd = new SqlCommand("UPDATE USERS SET OTPATTEMPTS=OTPATTEMPTS+1 WHERE MOBILE=@MOBILE", clsql.Connection);
                        cmd.Parameters.AddWithValue("@MOBILE", request.User.Mobile);
                        clsql.InsertData(cmd);
                        throw new CustomException("Invalid OTP. Please try again.");
                    }

                }
                else
                {
                    throw new CustomException("Invalid Mobile Number.");
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces the stored OTP for a non-deleted mobile, restarts its 15-minute window and
        /// zeroes OTPATTEMPTS, then sends the code by SMS through OtherDAL. The SELECT serves only
        /// to learn whether the row exists.
        /// </summary>
        public UserResponseObject ResendOTP(UserRequestObject request)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT OTP FROM USERS WHERE MOBILE=@MOBILE AND ISDELETED=0", clsql.Connection);
                cmd.Parameters.AddWithValue("@MOBILE", request.User.Mobile);
                DataTable dt = clsql.DisplayData(cmd);

                if (clsql.IsSuccess)
                {
                    string OTP = GenerateOTP();
                    cmd = new SqlCommand("UPDATE USERS SET OTP=@OTP, OTPGENERATEDON=@OTPGEN, OTPATTEMPTS=0 WHERE MOBILE=@MOBILE AND ISDELETED=0", clsql.Connection);
                    cmd.Parameters.AddWithValue("@OTP", OTP);
                    cmd.Parameters.AddWithValue("@OTPGEN", clsql.GetIndianStandardTime());
                    cmd.Parameters.AddWithValue("@MOBILE", request.User.Mobile);
                    clsql.InsertData(cmd);
                    // The SMS is sent after the UPDATE, so if SendSMS throws, the new code is
                    // already stored and the previous one no longer matches.
                    try
                    {
                        string message = "OTP to verify your mobile is " + OTP;

                        OtherDAL otherDAL = new OtherDAL();
                        otherDAL.SendSMS(request.User.Mobile, message);
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    // The message masks all but the last four digits: a ten-digit number ending in
                    // 3210 shows as XXXXXX3210. A mobile shorter than four characters makes
                    // Substring throw ArgumentOutOfRangeException.
                    return new UserResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "OTP sent successfully to XXXXXX" + request.User.Mobile.Substring(request.User.Mobile.Length - 4, 4),
                    };
                }
                else
                {
                    throw new CustomException("Invalid Mobile Number.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Authenticates by mobile and password among non-deleted rows. An inactive account is
        /// rejected before the password is checked, and a missing mobile and a wrong password both
        /// give the same message.
        /// </summary>
        public UserResponseObject UserLogin(UserRequestObject request)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, NAME, PASSWORD, ISACTIVE, OTP, ISOTPVERIFIED, REGISTEREDON FROM USERS WITH(NOLOCK) WHERE MOBILE=@MOB AND ISDELETED=0", clsql.Connection);
                cmd.Parameters.AddWithValue("@MOB", request.User.Mobile);
     
                DataTable dtResult = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    bool isActive = Convert.ToBoolean(dtResult.Rows[0]["IsActive"]);
                    if (!isActive)
                    {
                        throw new CustomException("Your account is not active. Please contact Administrator.");
                    }
                    // The entered password goes through the same Encryptor as in RegisterUser, and
                    // the result is compared as a string with the stored value.
                    string encryptedPassword = new Encryptor().Encrypt(request.User.UnencryptedPassword);
                    if (Convert.ToString(dtResult.Rows[0]["Password"])==encryptedPassword)
                    {
                        // Maps the single row into a User; IsOTPVerified is copied from the row,
                        // so an account that has not verified its OTP can still log in and callers
                        // see the flag.
                        User user = dtResult.AsEnumerable().Select(dr=> new User
                        {
                            ID= Convert.ToInt64(dr["ID"]),
                            Name = Convert.ToString(dr["Name"]), 
                            Mobile = request.User.Mobile, 
                            IsActive = true,
                            IsOTPVerified = Convert.ToBoolean(dr["IsOTPVerified"]), 
                            RegistrationDate = Convert.ToDateTime(dr["RegisteredOn"]).ToString("dd-MM-yyyy"),
                        }).FirstOrDefault();
                        return new UserResponseObject
                        {
                            ResponseCode = 0,
                            ResponseMessage = "Login successful",
                            User = user
                        };
                    }
                    else
                    {
                        throw new CustomException("Invalid Mobile Number or Password.");
                    }
                }
                else
                {
                    throw new CustomException("Invalid Mobile Number or Password.");
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                clsql.Connection.Close();
            }
        }

        /// <summary>
        /// Loads a profile by mobile. A found but inactive row raises CustomException instead of
        /// returning the user, so any User returned here has IsActive true.
        /// </summary>
        public UserResponseObject GetUserByMobile(string mobile)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, MOBILE, NAME, EMAIL, ISOTPVERIFIED, REGISTEREDON, ISACTIVE FROM USERS WHERE MOBILE=@MOB", clsql.Connection);
                cmd.Parameters.AddWithValue("@MOB", mobile);
                DataTable dtResult = clsql.DisplayData(cmd);
                
                if (clsql.IsSuccess)
                {
                    bool isActive = Convert.ToBoolean(dtResult.Rows[0]["IsActive"]);
                    if(!isActive)
                    {
                        throw new CustomException("Your account is blocked. Please contact administrator.");
                    }
                    return new UserResponseObject
                    {                                              
                        User = new User 
                        { 
                            ID=Convert.ToInt64(dtResult.Rows[0]["ID"]), 
                            Email= Convert.ToString(dtResult.Rows[0]["Email"]),
                            Mobile = mobile,                            
                            Name= Convert.ToString(dtResult.Rows[0]["Name"]),
                            IsOTPVerified= Convert.ToBoolean(dtResult.Rows[0]["IsOTPVerified"]),
                            RegistrationDate = Convert.ToDateTime(dtResult.Rows[0]["RegisteredON"]).ToString("dd-MM-yyyy"),
                            IsActive = true
                        },
                        ResponseCode=0,
                        ResponseMessage="Success"
                    };

                }
                else
                {
                    throw new CustomException("No data found.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
