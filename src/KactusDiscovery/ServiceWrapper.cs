using System;
using System.Net.Sockets;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a new WCF session channel of T to net.tcp://{value}/KNmRoninWCF, where the value is a
    /// host or host:port. valueA (internal IP) is tried first; when it refuses or does not answer,
    /// valueB (VPN IP) is used, and its failure goes to the caller.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            try
            {
                Channel = Open(valueA);
            }
            catch (Exception e) when (e is SocketException || e is CommunicationException || e is TimeoutException)
            {
                Channel = Open(valueB);
            }
        }

        /// <summary>
        /// Under Mono CreateChannel already connects, so both creating and opening can fail.
        /// </summary>
        private static T Open(string value)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                new EndpointAddress("net.tcp://" + value + "/KNmRoninWCF"));
            T channel = factory.CreateChannel();
            ((IClientChannel)channel).Open();
            return channel;
        }
    }
}
