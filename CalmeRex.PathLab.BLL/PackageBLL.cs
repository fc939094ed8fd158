/*
 * Runs every package operation behind the same API check before handing it to PackageDAL:
 * credentials and caller address go to ServiceApiBLL.GetAPI, and only a response code of 0 lets
 * the call reach the data layer. Methods that take a request object read the credentials from it,
 * while the read methods take them as separate strings. Methods with an ID string parse it first,
 * so a bad ID fails before any API check runs. No method lets an exception escape; each returns a
 * PackageResponseObject with code 2 for a CustomException and code 1 for any other exception.
 */
using System;
using CalmeRex.PathLab.DAL;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.BLL
{
    public class PackageBLL
    {
        /// <summary>
        /// Add packages for backend
        /// </summary>
        /// <param name="request">imported packages</param>
        /// <returns>response</returns>
        public PackageResponseObject AddPackages(PackageRequestObject request)
        {
            // The whole body sits in the try so that both a failed API check and any error raised
            // by PackageDAL reach the caller as a response object, not as an exception.
            try
            {
                // A null request throws here before any check runs, and the general handler below
                // then returns code 1.
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(request.APIUserID, request.APIKey, request.IPAddress);
                // Any nonzero code from the check blocks the call. On success the DAL result is
                // returned as is, with its code and message unchanged.
                if (apiResponse.ResponseCode == 0)
                {
                    PackageDAL packageDAL = new PackageDAL();
                    return packageDAL.AddPackages(request);
                }
                else
                {
                    // Thrown inside the try so the CustomException handler below catches it, and
                    // the caller sees code 2 with the check's own message text.
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                // This handler is also reached when PackageDAL itself throws a CustomException, so
                // code 2 can come from the data layer as well as from the API check. Only the code
                // and message are set.
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                // This handler must stay after the CustomException one, because C# requires the
                // more specific catch first. Any other failure, such as an error from the data
                // layer, returns code 1 with the raw exception message.
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Packages with Tests added by Admin
        /// </summary>
        /// <param name="request">packages with mapped tests</param>
        /// <returns>response</returns>
        public PackageResponseObject PackageTestMapping(PackageRequestObject request)
        {
            // Uses the same guard and error mapping as AddPackages; only the DAL method that is
            // called differs.
            try
            {
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(request.APIUserID, request.APIKey, request.IPAddress);
                if (apiResponse.ResponseCode == 0)
                {
                    PackageDAL packageDAL = new PackageDAL();
                    return packageDAL.PackageTestMapping(request);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get all packages, available and disabled
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <returns>recordset and total count</returns>
        public PackageResponseObject GetAllPackages(string apiUser, string apiKey, string ip)
        {
            // The read methods take the credentials as three strings instead of a request object,
            // so a null value here is passed straight to GetAPI rather than failing in this
            // method.
            try
            {
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    PackageDAL packageDAL = new PackageDAL();
                    return packageDAL.GetAllPackages();
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get all featured packages
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <returns>recordset and total count</returns>
        public PackageResponseObject GetFeaturedPackages(string apiUser, string apiKey, string ip)
        {
            // Follows the same flow as GetAllPackages but calls GetFeaturedPackages once the check
            // passes.
            try
            {
                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    PackageDAL packageDAL = new PackageDAL();
                    return packageDAL.GetFeaturedPackages();
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Get random packages for sidebar
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <param name="packageToIgnore">Package ID of the current package, to be ignored on random fetch</param>
        /// <returns>random packages</returns>
        public PackageResponseObject GetRandomPackagesForSidebar(string apiUser, string apiKey, string ip, string packageToIgnore)
        {
            try
            {
                // packID stays 0 unless TryParse succeeds. On failure the method throws before
                // GetAPI is called, so an invalid ID is reported even when the credentials are
                // also wrong.
                int packID = 0;
                // int.TryParse rejects null, empty text, decimals and values outside the int
                // range. For example "12" gives 12 and "-5" gives -5, while "12.5" or "3000000000"
                // fail and return code 2 with "Invalid Package ID."
                if (!int.TryParse(packageToIgnore, out packID))
                {
                    throw new CustomException("Invalid Package ID.");
                }

                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    PackageDAL packageDAL = new PackageDAL();
                    // The parsed ID goes to the DAL as the package to leave out of the random
                    // pick.
                    return packageDAL.GetRandomPackagesForSidebar(packID);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Gets a single package detail by its id
        /// </summary>
        /// <param name="apiUser">api user. username of the api user account</param>
        /// <param name="apiKey">api key. token is the api user account</param>
        /// <param name="ip">ip address</param>
        /// <param name="packageId">package ID</param>
        /// <returns>package detail</returns>
        public PackageResponseObject GetPackageByID(string apiUser, string apiKey, string ip, string packageId)
        {
            try
            {
                // Uses the same parse-first order as GetRandomPackagesForSidebar, so a bad ID
                // gives the same message and never reaches the API check.
                int packID = 0;
                if (!int.TryParse(packageId, out packID))
                {
                    throw new CustomException("Invalid Package ID.");
                }

                ResponseObject apiResponse = ServiceApiBLL.GetAPI(apiUser, apiKey, ip);
                if (apiResponse.ResponseCode == 0)
                {
                    PackageDAL packageDAL = new PackageDAL();
                    return packageDAL.GetPackageByID(packID);
                }
                else
                {
                    throw new CustomException(apiResponse.ResponseMessage);
                }
            }
            catch (CustomException ex)
            {
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 2;
                result.ResponseMessage = ex.Message;
                return result;
            }
            catch (Exception ex)
            {
                // Code 1 here covers any failure that is not a CustomException, whether it comes
                // from the API check or from the package lookup.
                PackageResponseObject result = new PackageResponseObject();
                result.ResponseCode = 1;
                result.ResponseMessage = ex.Message;
                return result;
            }
        }
    }
}
