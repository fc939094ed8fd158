/*
 * Hosts CoreServiceAPI as a WCF web service at the URL in appSettings ServiceURL and keeps the
 * process alive for good. RemoteEndpointBehavior puts itself on every endpoint as a message
 * inspector; for each incoming message lacking a remote-endpoint property, it reads the client's
 * address and port from the underlying HTTP request by reflection and adds that property before
 * the operation runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Threading;

namespace CalmeRex.PathLab.CoreService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            WebServiceHost host = new WebServiceHost(typeof(CoreServiceAPI), new Uri(ConfigurationManager.AppSettings["ServiceURL"]));
            // Must be added before Open, since ApplyDispatchBehavior runs while the host opens.
            host.Description.Behaviors.Add(new RemoteEndpointBehavior());
            host.Open();
            Console.WriteLine("CoreService listening at " + ConfigurationManager.AppSettings["ServiceURL"]);
            // The host serves on its own threads; this sleep keeps Main, and so the process, from
            // ending, and the host is never closed.
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// Mono's HTTP channel gives only POST messages a RemoteEndpointMessageProperty:
    /// this adds it to the others from the request's client address, which ServiceHelperClass reads.
    /// </summary>
    public class RemoteEndpointBehavior : IServiceBehavior, IDispatchMessageInspector
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            if (!request.Properties.ContainsKey(RemoteEndpointMessageProperty.Name))
            {
                // Walks RequestContext.Context.Request by reflection; if any of these properties
                // is absent, GetProperty gives null and the call throws, failing the request.
                object httpRequest = GetMember(GetMember(OperationContext.Current.RequestContext, "Context"), "Request");
                request.Properties.Add(RemoteEndpointMessageProperty.Name,
                    new RemoteEndpointMessageProperty((string)GetMember(httpRequest, "ClientIPAddress"), (int)GetMember(httpRequest, "ClientPort")));
            }
            // No correlation state is needed, since BeforeSendReply does nothing.
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher endpoint in channelDispatcher.Endpoints)
                {
                    // One instance serves every endpoint; it keeps no state, so sharing it across
                    // requests is fine.
                    endpoint.DispatchRuntime.MessageInspectors.Add(this);
                }
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        private static object GetMember(object target, string name)
        {
            // Looks up instance properties, public or not, on the object's runtime type rather
            // than its declared type.
            return target.GetType().GetProperty(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(target);
        }
    }
}
