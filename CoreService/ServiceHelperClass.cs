/*
 * Returns the remote client address of the WCF request now being served.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CalmeRex.PathLab.CoreService
{
    public class ServiceHelperClass
    {
        public static string GetIPAddress()
        {
            // OperationContext.Current exists only during a service operation, so call this from
            // inside one.
            OperationContext context = OperationContext.Current;
            MessageProperties messageProperties = context.IncomingMessageProperties;
            RemoteEndpointMessageProperty endpointProperty =
                (RemoteEndpointMessageProperty)messageProperties[RemoteEndpointMessageProperty.Name];

            return endpointProperty.Address;
        }
    }
}
