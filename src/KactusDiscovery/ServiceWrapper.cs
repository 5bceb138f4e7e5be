using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Joins a client to the application server: a channel of contract T over net.tcp to
    /// net.tcp://{server}/{service}, where server is the host and port and service the
    /// service's name. The contract requires sessions, so the binding is NetTcpBinding.
    /// </summary>
    public class ServiceWrapper<T>
    {
        readonly ChannelFactory<T> factory;

        public ServiceWrapper(string server, string service)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + server + "/" + service));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
