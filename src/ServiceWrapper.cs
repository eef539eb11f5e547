using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a new session channel of contract T at net.tcp://{valueA}/{valueB}, valueA being the
    /// server (host:port) and valueB the service's name there.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + valueA + "/" + valueB).CreateChannel();
        }
    }
}
