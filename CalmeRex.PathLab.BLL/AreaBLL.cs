using System;
using CalmeRex.PathLab.DAL;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.BLL
{
    /// <summary>
    /// Area lookups for API callers; each call must pass ServiceApiBLL.GetAPI before AreaDAL is
    /// reached.
    /// </summary>
    public class AreaBLL
    {
        /// <summary>
        /// Get all areas by district id
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <param name="districtID">district id (integer)</param>
        /// <returns>areas, districts, total count</returns>
        public AreaResponseObject GetAreaByDistrict(string apiUser, string apiKey, string ip, string districtID)
        {
            try
            {
                // The district id is parsed before the API check, so null, empty, non-numeric or
                // out-of-int-range text is refused without GetAPI counting a call. Negative
                // numbers still parse and go through.
                int dist = 0;
                if (!int.TryParse(districtID, out dist))
                {
                    throw new CustomException("Invalid District ID.");
                }

                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    AreaDAL areaDAL = new AreaDAL();
                    return areaDAL.GetAreaByDistrict(dist);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                // Code 2 covers both a bad id and a refused API call, because GetAPI's failure is
                // rethrown above as a CustomException.
                AreaResponseObject result = new AreaResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                AreaResponseObject result = new AreaResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }
    }
}
