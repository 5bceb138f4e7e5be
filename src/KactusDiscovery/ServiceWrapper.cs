using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Joins a client to the application server: a channel of contract T over net.tcp to
    /// net.tcp://{valueA}/{valueB}, where valueA is the server's host and port and valueB the
    /// service's name. The contract requires sessions, so the binding is NetTcpBinding.
    /// </summary>
    public class ServiceWrapper<T>
    {
        readonly ChannelFactory<T> factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
