using System;
using CalmeRex.PathLab.DAL;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.BLL
{
    /// <summary>
    /// Lookup helpers for API callers.
    /// </summary>
    public class OtherBLL
    {
        /// <summary>
        /// Gets the Description of a LUV ID
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <param name="lutid">lookup value id</param>
        /// <returns>lookup value description</returns>
        public ResponseObject GetLookupValue(string apiUser, string apiKey, string ip, string lutid)
        {
            try
            {
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    OtherDAL otherDAL = new OtherDAL();
                    // lutid goes to OtherDAL as raw text. Unlike the id-taking methods elsewhere,
                    // its format is not checked here, so null or empty values reach the data layer
                    // after a quota use has been counted.
                    return otherDAL.GetLookupValue(lutid);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                // The plain ResponseObject is returned, so failures have the same shape as
                // GetAPI's result, but with code 2.
                ResponseObject result = new ResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                ResponseObject result = new ResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }
    }
}
