using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the dynamic connection to the application server: a session channel on net.tcp to
    /// host valueA, port valueB, at the address named after the contract T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
