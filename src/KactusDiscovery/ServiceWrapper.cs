using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF de sesion hacia el servidor de aplicaciones: valueA es el host y valueB el puerto,
    /// el mismo par que tomaba la conexion socket de Midas.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            // Sin seguridad de transporte, como el endpoint del gateway: usuario, clave y SQL viajan sin cifrar.
            var binding = new NetTcpBinding(SecurityMode.None);
            var address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/");
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
