/*
 * Implements the service contract by handing each operation to a business-logic object fetched
 * from BLLFactory.Instance and returning that object's response unchanged. Read operations pass on
 * the route's apiUser and apiKey, plus the caller's remote address, which ServiceHelperClass reads
 * from the current WCF operation. The address is inserted as the argument right after the key.
 * POST operations hand the deserialized request object straight to the business layer and add no
 * address. The class has no fields, so nothing is shared between calls, and each method fetches
 * its business object again on every invocation.
 */
using CalmeRex.PathLab.BLL;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.CoreService
{
    /// <summary>
    /// Credential values are not checked here; they are forwarded exactly as they arrived in the
    /// URI.
    /// </summary>
    public class CoreServiceAPI : ICoreServiceAPI
    {
        /// <summary>
        /// Echoes the caller's address as seen by this endpoint. Only a CustomException is turned
        /// into an empty string; any other exception type propagates to the WCF runtime.
        /// </summary>
        public string GetIPAddress()
        {
            try
            {
                return ServiceHelperClass.GetIPAddress();
            }
            catch (CustomException ex)
            {
                // An empty string tells the client the address could not be read; the exception
                // itself is discarded.
                return string.Empty;
            }
        }

        public ResponseObject GetLookupValue(string apiUser, string apiKey, string lutID)
        {
            OtherBLL bll = BLLFactory.Instance.OtherBLL;
            // The address is read during the call, while OperationContext.Current still refers to
            // this request, and it goes between apiKey and lutID.
            return bll.GetLookupValue(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), lutID);
        }

        public AreaResponseObject GetAreaByDistrict(string apiUser, string apiKey, string districtID)
        {
            AreaBLL bll = BLLFactory.Instance.AreaBLL;
            // Unlike GetIPAddress, this lookup has no try block, so a failure to read the address
            // reaches the caller instead of becoming an empty string.
            return bll.GetAreaByDistrict(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), districtID);
        }

        public PackageResponseObject AddPackages(PackageRequestObject request)
        {
            PackageBLL bll = BLLFactory.Instance.PackageBLL;
            // No caller address is added on this path; the business layer gets only what the
            // client put in the request body.
            return bll.AddPackages(request);
        }

        public PackageResponseObject PackageTestMapping(PackageRequestObject request)
        {
            PackageBLL bll = BLLFactory.Instance.PackageBLL;
            return bll.PackageTestMapping(request);
        }

        public PackageResponseObject GetAllPackages(string apiUser, string apiKey)
        {
            PackageBLL bll = BLLFactory.Instance.PackageBLL;
            return bll.GetAllPackages(apiUser, apiKey, ServiceHelperClass.GetIPAddress());
        }

        public PackageResponseObject GetFeaturedPackages(string apiUser, string apiKey)
        {
            PackageBLL bll = BLLFactory.Instance.PackageBLL;
            return bll.GetFeaturedPackages(apiUser, apiKey, ServiceHelperClass.GetIPAddress());
        }

        public PackageResponseObject GetRandomPackagesForSidebar(string apiUser, string apiKey, string packageToIgnore)
        {
            PackageBLL bll = BLLFactory.Instance.PackageBLL;
            // packageToIgnore is the last URI segment, passed on untouched; PackageBLL decides how
            // it affects the selection.
            return bll.GetRandomPackagesForSidebar(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), packageToIgnore);
        }

        public PackageResponseObject GetPackageByID(string apiUser, string apiKey, string packageId)
        {
            PackageBLL bll = BLLFactory.Instance.PackageBLL;
            return bll.GetPackageByID(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), packageId);
        }

        public TestResponseObject GetAllTests(string apiUser, string apiKey)
        {
            TestBLL bll = BLLFactory.Instance.TestBLL;
            return bll.GetAllTests(apiUser, apiKey, ServiceHelperClass.GetIPAddress());
        }

        public TestResponseObject GetRandomTestsForSidebar(string apiUser, string apiKey, string testToIgnore)
        {
            TestBLL bll = BLLFactory.Instance.TestBLL;
            return bll.GetRandomTestsForSidebar(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), testToIgnore);
        }
        public TestResponseObject GetTestByID(string apiUser, string apiKey, string testID)
        {
            TestBLL bll = BLLFactory.Instance.TestBLL;
            return bll.GetTestByID(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), testID);
        }

        public UserResponseObject RegisterUser(UserRequestObject request)
        {
            UserBLL bll = BLLFactory.Instance.UserBLL;
            // The four user operations, registration, OTP verification, OTP resend and login, each
            // forward the same UserRequestObject type unchanged.
            return bll.RegisterUser(request);
        }

        public UserResponseObject VerifyOTP(UserRequestObject request)
        {
            UserBLL bll = BLLFactory.Instance.UserBLL;
            return bll.VerifyOTP(request);
        }

        public UserResponseObject ResendOTP(UserRequestObject request)
        {
            UserBLL bll = BLLFactory.Instance.UserBLL;
            return bll.ResendOTP(request);
        }

        public UserResponseObject UserLogin(UserRequestObject request)
        {
            UserBLL bll = BLLFactory.Instance.UserBLL;
            return bll.UserLogin(request);
        }

        public UserResponseObject GetUserByMobile(string apiUser, string apiKey, string mobile)
        {
            UserBLL bll = BLLFactory.Instance.UserBLL;
            return bll.GetUserByMobile(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), mobile);
        }

        public OrderResponseObject PlaceOrder(OrderRequestObject request)
        {
            OrderBLL bll = BLLFactory.Instance.OrderBLL;
            return bll.PlaceOrder(request);
        }

        public OrderResponseObject RejectOrder(OrderRequestObject request)
        {
            OrderBLL bll = BLLFactory.Instance.OrderBLL;
            return bll.RejectOrder(request);
        }

        public OrderResponseObject GetAllOrdersByUser(string apiUser, string apiKey, string user)
        {
            OrderBLL bll = BLLFactory.Instance.OrderBLL;
            // user comes from the route as a string; any parsing or validation of it is left to
            // OrderBLL.
            return bll.GetAllOrdersByUser(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), user);
        }

        public OrderResponseObject GetAllCompletedOrders(string apiUser, string apiKey)
        {
            OrderBLL bll = BLLFactory.Instance.OrderBLL;
            // The completed, pending and rejected queries differ only in which OrderBLL method
            // they call; none takes a filter argument.
            return bll.GetAllCompletedOrders(apiUser, apiKey, ServiceHelperClass.GetIPAddress());
        }

        public OrderResponseObject GetAllPendingOrders(string apiUser, string apiKey)
        {
            OrderBLL bll = BLLFactory.Instance.OrderBLL;
            return bll.GetAllPendingOrders(apiUser, apiKey, ServiceHelperClass.GetIPAddress());
        }

        public OrderResponseObject GetAllRejectedOrders(string apiUser, string apiKey)
        {
            OrderBLL bll = BLLFactory.Instance.OrderBLL;
            return bll.GetAllRejectedOrders(apiUser, apiKey, ServiceHelperClass.GetIPAddress());
        }
        public OrderResponseObject GetOrderByID(string apiUser, string apiKey, string id)
        {
            OrderBLL bll = BLLFactory.Instance.OrderBLL;
            return bll.GetOrderByID(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), id);
        }

        public OrderResponseObject GetOrdersByArea(string apiUser, string apiKey, string area)
        {
            OrderBLL bll = BLLFactory.Instance.OrderBLL;
            return bll.GetOrdersByArea(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), area);
        }

        public NotificationItemResponseObject SendNotification(NotificationItemRequestObject request)
        {
            NotificationBLL bll = BLLFactory.Instance.NotificationBLL;
            // Like the other POST handlers, the request is forwarded without adding the caller's
            // address.
            return bll.SendNotification(request);
        }

        public PathReportItemResponseObject GetReportsByOrder(string apiUser, string apiKey, string order)
        {
            PathReportBLL bll = BLLFactory.Instance.PathReportBLL;
            // Reports can be looked up by order or by user, and both lookups go through the same
            // PathReportBLL type.
            return bll.GetReportsByOrder(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), order);
        }

        public PathReportItemResponseObject GetReportsByUser(string apiUser, string apiKey, string user)
        {
            PathReportBLL bll = BLLFactory.Instance.PathReportBLL;
            return bll.GetReportsByUser(apiUser, apiKey, ServiceHelperClass.GetIPAddress(), user);
        }
    }
}
