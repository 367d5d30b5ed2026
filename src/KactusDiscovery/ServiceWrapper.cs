using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the dynamic connection to the application server: a session channel on net.tcp to
    /// host and port, at the address named after the contract T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
