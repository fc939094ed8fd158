/*
 * Gates each test and user data operation behind an API-credential check and turns every outcome
 * into a response object carrying a numeric code and a message. ServiceApiBLL.GetAPI loads the
 * stored API record through ServiceApiDAL, rejects inactive, wrong-IP, over-quota or
 * mismatched-credential calls, and on success increments the stored usage count. TestBLL and
 * UserBLL call GetAPI first and only reach their DAL method when it returns code 0. Callers see 0
 * for success, 1 for unexpected exceptions and, in TestBLL and UserBLL, 2 for validation or
 * credential failures.
 */
using System;

using CalmeRex.PathLab.DAL;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.BLL
{
    public class ServiceApiBLL
    {
        #region Public Methods
        /// <summary>
        /// Checks run in a fixed order: active flag, IP, quota, then user ID and key, so an
        /// exhausted quota is reported even when the key is also wrong. The usage count is updated
        /// only after every check passes, so rejected calls never consume quota. All failures come
        /// back as code 1; a null record or null string reaching Trim surfaces as an ordinary
        /// exception message through the second catch.
        /// </summary>
        public static ResponseObject GetAPI(RequestObject request)
        {
            try
            {
                ServiceApiDAL objServiceApiDAL = new ServiceApiDAL();
                ServiceAPIResponseObject response = objServiceApiDAL.GetAPI(request);
                if (!response.ServiceAPI.IsActive)
                {
                    throw new CustomException("Invalid API. This API is not active.");
                }
                // The IP comparison is skipped entirely when BypassIPCheck is set; otherwise both
                // sides are trimmed and must match exactly.
                if (!response.ServiceAPI.BypassIPCheck && response.ServiceAPI.IPAddress.Trim() != request.IPAddress.Trim())
                {
                    throw new CustomException("Invalid API Call. API Call is not allowed in this connection.");
                }
                // A UsageLimit of zero or less means unlimited. With UsageLimit 100, a record at
                // UsageCount 99 passes (99 + 1 = 100, not over 100), while one at 100 fails (101 >
                // 100).
                if (response.ServiceAPI.UsageLimit > 0 && (response.ServiceAPI.UsageCount + 1) > response.ServiceAPI.UsageLimit)
                {
                    throw new CustomException("You have exhausted your Quota. Please contact Administrator.");
                }
                // String equality here is ordinal and case-sensitive after trimming both sides.
                if (request.APIUserID.Trim() == response.ServiceAPI.UserID.Trim() && request.APIKey.Trim() == response.ServiceAPI.APIKey.Trim())
                {
                    // The stored record from the lookup is handed back to the DAL, so the
                    // increment applies to the same record that was just validated.
                    objServiceApiDAL.UpdateUsageCount(new ServiceAPIRequestObject() { ServiceAPI = response.ServiceAPI });
                    return new ResponseObject() { ResponseCode = 0, ResponseMessage = "Success" };
                }
                throw new CustomException("Invalid API Call. Please check User ID or API Key.");
            }
            catch (CustomException ce)
            {
                return new ResponseObject() { ResponseCode = 1, ResponseMessage = ce.Message };
            }
            catch (Exception ex)
            {
                return new ResponseObject() { ResponseCode = 1, ResponseMessage = ex.Message };
            }
        }

        /// <summary>
        /// Convenience overload that wraps the three strings in a RequestObject.
        /// GetAPI(RequestObject) already converts its own failures into responses, so these catch
        /// blocks only apply to exceptions thrown while constructing the request.
        /// </summary>
        public static ResponseObject GetAPI(string apiUser, string apiKey, string ip)
        {
            try
            {
                return GetAPI(new RequestObject(apiUser, apiKey, ip));
            }
            catch (CustomException ce)
            {
                return new ResponseObject() { ResponseCode = 1, ResponseMessage = ce.Message };
            }
            catch (Exception ex)
            {
                return new ResponseObject() { ResponseCode = 1, ResponseMessage = ex.Message };
            }
        }
        #endregion
    }

    public class TestBLL
    {
        #region Public Methods
        public TestResponseObject GetAllTests(string apiUser, string apiKey, string ip)
        {
            try
            {
                // Every successful credential check increments the API usage count, so each call
                // to this method consumes one unit of quota even if the DAL call later fails.
                ResponseObject response = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (response.ResponseCode == 0)
                {
                    TestDAL objTestDAL = new TestDAL();
                    return objTestDAL.GetAllTests();
                }
                else
                {
                    // GetAPI reports failures as code 1; rethrowing as CustomException makes the
                    // caller receive code 2 with GetAPI's message unchanged.
                    throw new CustomException(response.ResponseMessage);
                }
            }
            catch (CustomException ce)
            {
                return new TestResponseObject() { ResponseCode = 2, ResponseMessage = ce.Message };
            }
            catch (Exception ex)
            {
                // Only exceptions other than CustomException land here, such as failures raised
                // inside the DAL, and they are reported as code 1.
                return new TestResponseObject() { ResponseCode = 1, ResponseMessage = ex.Message };
            }
        }

        /// <summary>
        /// testToIgnore is passed to the DAL as an integer ID; any text that does not parse as an
        /// int is rejected with code 2.
        /// </summary>
        public TestResponseObject GetRandomTestsForSidebar(string apiUser, string apiKey, string ip, string testToIgnore)
        {
            int testID;
            try
            {
                // Parsing happens before the credential check, so a malformed ID (null, empty,
                // non-numeric or outside the int range) is rejected without using up quota.
                if (!int.TryParse(testToIgnore, out testID))
                {
                    throw new CustomException("Invalid Test ID.");
                }
                ResponseObject response = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (response.ResponseCode == 0)
                {
                    TestDAL objTestDAL = new TestDAL();
                    // The DAL result is returned as-is, so its own ResponseCode and message reach
                    // the caller untouched.
                    return objTestDAL.GetRandomTestsForSidebar(testID);
                }
                else
                {
                    throw new CustomException(response.ResponseMessage);
                }
            }
            catch (CustomException ce)
            {
                return new TestResponseObject() { ResponseCode = 2, ResponseMessage = ce.Message };
            }
            catch (Exception ex)
            {
                return new TestResponseObject() { ResponseCode = 1, ResponseMessage = ex.Message };
            }
        }

        /// <summary>
        /// Same flow as GetRandomTestsForSidebar: parse the ID, validate the API credentials, then
        /// fetch from TestDAL.
        /// </summary>
        public TestResponseObject GetTestByID(string apiUser, string apiKey, string ip, string testID)
        {
            int testIDInt;
            try
            {
                // A value such as "42" yields 42 and proceeds; "abc" or "" returns code 2 "Invalid
                // Test ID." before any database access.
                if (!int.TryParse(testID, out testIDInt))
                {
                    throw new CustomException("Invalid Test ID.");
                }
                ResponseObject response = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (response.ResponseCode == 0)
                {
                    TestDAL objTestDAL = new TestDAL();
                    return objTestDAL.GetTestByID(testIDInt);
                }
                else
                {
                    throw new CustomException(response.ResponseMessage);
                }
            }
            catch (CustomException ce)
            {
                return new TestResponseObject() { ResponseCode = 2, ResponseMessage = ce.Message };
            }
            catch (Exception ex)
            {
                return new TestResponseObject() { ResponseCode = 1, ResponseMessage = ex.Message };
            }
        }
        #endregion
    }

    /// <summary>
    /// Unlike TestBLL, most methods here take the API credentials and IP from the UserRequestObject
    /// itself rather than from separate arguments.
    /// </summary>
    public class UserBLL
    {
        #region Public Methods
        public UserResponseObject RegisterUser(UserRequestObject request)
        {
            try
            {
                // Credentials are read from the request before the try can guard them, but a null
                // request still throws inside the try and is returned as code 1.
                ResponseObject response = ServiceApiBLL.GetAPI(request.APIUserID, request.APIKey, request.IPAddress);
                if (response.ResponseCode == 0)
                {
                    UserDAL objUserDAL = new UserDAL();
                    // The whole request, including its API credential fields, is forwarded
                    // unchanged to the DAL.
                    return objUserDAL.RegisterUser(request);
                }
                else
                {
                    throw new CustomException(response.ResponseMessage);
                }
            }
            catch (CustomException ce)
            {
                return new UserResponseObject() { ResponseCode = 2, ResponseMessage = ce.Message };
            }
            catch (Exception ex)
            {
                return new UserResponseObject() { ResponseCode = 1, ResponseMessage = ex.Message };
            }
        }

        public UserResponseObject VerifyOTP(UserRequestObject request)
        {
            try
            {
                ResponseObject response = ServiceApiBLL.GetAPI(request.APIUserID, request.APIKey, request.IPAddress);
                if (response.ResponseCode == 0)
                {
                    UserDAL objUserDAL = new UserDAL();
                    // The OTP check itself is done by UserDAL; this layer only guarantees the API
                    // credentials were valid first.
                    return objUserDAL.VerifyOTP(request);
                }
                else
                {
                    throw new CustomException(response.ResponseMessage);
                }
            }
            catch (CustomException ce)
            {
                return new UserResponseObject() { ResponseCode = 2, ResponseMessage = ce.Message };
            }
            catch (Exception ex)
            {
                return new UserResponseObject() { ResponseCode = 1, ResponseMessage = ex.Message };
            }
        }

        public UserResponseObject ResendOTP(UserRequestObject request)
        {
            try
            {
                ResponseObject response = ServiceApiBLL.GetAPI(request.APIUserID, request.APIKey, request.IPAddress);
                if (response.ResponseCode == 0)
                {
                    UserDAL objUserDAL = new UserDAL();
                    // Each resend passes through GetAPI, so repeated resends each count against
                    // the API's usage limit.
                    return objUserDAL.ResendOTP(request);
                }
                else
                {
                    throw new CustomException(response.ResponseMessage);
                }
            }
            catch (CustomException ce)
            {
                return new UserResponseObject() { ResponseCode = 2, ResponseMessage = ce.Message };
            }
            catch (Exception ex)
            {
                return new UserResponseObject() { ResponseCode = 1, ResponseMessage = ex.Message };
            }
        }

        public UserResponseObject UserLogin(UserRequestObject request)
        {
            try
            {
                ResponseObject response = ServiceApiBLL.GetAPI(request.APIUserID, request.APIKey, request.IPAddress);
                if (response.ResponseCode == 0)
                {
                    UserDAL objUserDAL = new UserDAL();
                    return objUserDAL.UserLogin(request);
                }
                else
                {
                    throw new CustomException(response.ResponseMessage);
                }
            }
            catch (CustomException ce)
            {
                return new UserResponseObject() { ResponseCode = 2, ResponseMessage = ce.Message };
            }
            catch (Exception ex)
            {
                return new UserResponseObject() { ResponseCode = 1, ResponseMessage = ex.Message };
            }
        }

        /// <summary>
        /// mobile is passed straight to the DAL without any format or null check at this layer.
        /// </summary>
        public UserResponseObject GetUserByMobile(string apiUser, string apiKey, string ip, string mobile)
        {
            try
            {
                ResponseObject response = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (response.ResponseCode == 0)
                {
                    UserDAL objUserDAL = new UserDAL();
                    return objUserDAL.GetUserByMobile(mobile);
                }
                else
                {
                    throw new CustomException(response.ResponseMessage);
                }
            }
            catch (CustomException ce)
            {
                return new UserResponseObject() { ResponseCode = 2, ResponseMessage = ce.Message };
            }
            catch (Exception ex)
            {
                return new UserResponseObject() { ResponseCode = 1, ResponseMessage = ex.Message };
            }
        }
        #endregion
    }
}
