/*
 * Declares the WCF service contract and maps each operation to an HTTP route using the WCF web
 * programming model. Read operations use WebGet, so they answer HTTP GET and take every argument,
 * apiUser and apiKey included, from path segments named in the UriTemplate. Write operations use
 * WebInvoke with POST and take one request object from the message body. Every operation
 * serializes its response as JSON. CoreServiceAPI implements this interface.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.CoreService
{
    /// <summary>
    /// ServiceContract, together with OperationContract on each method, is what exposes these
    /// members; a method with a WebGet route but no OperationContract would not be callable.
    /// </summary>
    [ServiceContract]
    public interface ICoreServiceAPI
    {
        /// <summary>
        /// The route is fixed and has no template variables. Because the response format is JSON,
        /// the returned string arrives as a quoted JSON string.
        /// </summary>
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetIPAddress")]
        [OperationContract]
        string GetIPAddress();

        /// <summary>
        /// Each {name} in the template binds to the parameter of the same name, and WCF requires
        /// such path variables to be strings, which is why the ids are strings. Example:
        /// GetLookupValue/u/k/7 gives apiUser "u", apiKey "k" and lutID "7".
        /// </summary>
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetLookupValue/{apiUser}/{apiKey}/{lutID}")]
        [OperationContract]
        ResponseObject GetLookupValue(string apiUser, string apiKey, string lutID);


        /// <summary>
        /// The order of the attributes on a method does not matter. With the default bare body
        /// style, the POST body is deserialized directly into PackageRequestObject, with no wrapper
        /// around it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "AddPackages")]
        PackageResponseObject AddPackages(PackageRequestObject request);

        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "PackageTestMapping")]
        PackageResponseObject PackageTestMapping(PackageRequestObject request);

        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetAllPackages/{apiUser}/{apiKey}")]
        [OperationContract]
        PackageResponseObject GetAllPackages(string apiUser, string apiKey);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetFeaturedPackages/{apiUser}/{apiKey}")]
        PackageResponseObject GetFeaturedPackages(string apiUser, string apiKey);

        /// <summary>
        /// A request without the last segment, such as GetRandomPackagesForSidebar/u/k, does not
        /// match this template, so a client has to send some value for packageToIgnore.
        /// </summary>
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetRandomPackagesForSidebar/{apiUser}/{apiKey}/{packageToIgnore}")]
        [OperationContract]
        PackageResponseObject GetRandomPackagesForSidebar(string apiUser, string apiKey, string packageToIgnore);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetPackageByID/{apiUser}/{apiKey}/{packageId}")]
        PackageResponseObject GetPackageByID(string apiUser, string apiKey, string packageId);

        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetAllTests/{apiUser}/{apiKey}")]
        [OperationContract]
        TestResponseObject GetAllTests(string apiUser, string apiKey);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetRandomTestsForSidebar/{apiUser}/{apiKey}/{testToIgnore}")]
        TestResponseObject GetRandomTestsForSidebar(string apiUser, string apiKey, string testToIgnore);

        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetTestByID/{apiUser}/{apiKey}/{testID}")]
        [OperationContract]
        TestResponseObject GetTestByID(string apiUser, string apiKey, string testID);

        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetAreaByDistrict/{apiUser}/{apiKey}/{districtID}")]
        [OperationContract]
        AreaResponseObject GetAreaByDistrict(string apiUser, string apiKey, string districtID);

        /// <summary>
        /// RegisterUser, VerifyOTP, ResendOTP and UserLogin all take UserRequestObject as their
        /// body, so one DTO carries the fields for every step.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "RegisterUser")]
        UserResponseObject RegisterUser(UserRequestObject request);

        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "VerifyOTP")]
        UserResponseObject VerifyOTP(UserRequestObject request);

        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "ResendOTP")]
        [OperationContract]
        UserResponseObject ResendOTP(UserRequestObject request);

        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "UserLogin")]
        [OperationContract]
        UserResponseObject UserLogin(UserRequestObject request);

        /// <summary>
        /// This read is reached with GET but returns the same UserResponseObject shape as the POST
        /// user operations.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetUserByMobile/{apiUser}/{apiKey}/{mobile}")]
        UserResponseObject GetUserByMobile(string apiUser, string apiKey, string mobile);

        /// <summary>
        /// PlaceOrder and RejectOrder both post an OrderRequestObject; only the route name decides
        /// which business method runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "PlaceOrder")]
        OrderResponseObject PlaceOrder(OrderRequestObject request);

        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "RejectOrder")]
        [OperationContract]
        OrderResponseObject RejectOrder(OrderRequestObject request);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetAllOrdersByUser/{apiUser}/{apiKey}/{user}")]
        OrderResponseObject GetAllOrdersByUser(string apiUser, string apiKey, string user);

        /// <summary>
        /// The completed, pending and rejected queries take only credentials; the route name
        /// implies the status filter, which is never passed as a parameter.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetAllCompletedOrders/{apiUser}/{apiKey}")]
        OrderResponseObject GetAllCompletedOrders(string apiUser, string apiKey);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetAllPendingOrders/{apiUser}/{apiKey}")]
        OrderResponseObject GetAllPendingOrders(string apiUser, string apiKey);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetAllRejectedOrders/{apiUser}/{apiKey}")]
        OrderResponseObject GetAllRejectedOrders(string apiUser, string apiKey);

        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetOrderByID/{apiUser}/{apiKey}/{id}")]
        [OperationContract]
        OrderResponseObject GetOrderByID(string apiUser, string apiKey, string id);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetOrdersByArea/{apiUser}/{apiKey}/{area}")]
        OrderResponseObject GetOrdersByArea(string apiUser, string apiKey, string area);

        /// <summary>
        /// SendNotification is the only notification operation in this contract; it takes its
        /// request from the POST body.
        /// </summary>
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "SendNotification")]
        [OperationContract]
        NotificationItemResponseObject SendNotification(NotificationItemRequestObject request);

        /// <summary>
        /// Both report lookups return PathReportItemResponseObject, so clients parse one response
        /// shape whether they query by order or by user.
        /// </summary>
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetReportsByOrder/{apiUser}/{apiKey}/{order}")]
        [OperationContract]
        PathReportItemResponseObject GetReportsByOrder(string apiUser, string apiKey, string order);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetReportsByUser/{apiUser}/{apiKey}/{user}")]
        PathReportItemResponseObject GetReportsByUser(string apiUser, string apiKey, string user);
    }
}
