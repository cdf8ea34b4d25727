using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF de sesion hacia el servidor de aplicaciones en servidor:puerto,
    /// el mismo par que tomaba la conexion socket de Midas.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            // Sin seguridad de transporte, como el endpoint del gateway: usuario, clave y SQL viajan sin cifrar.
            var binding = new NetTcpBinding(SecurityMode.None);
            var address = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/");
            // CreateChannel does not connect. The first call opens the session, so a bad host or
            // port fails on that call.
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
