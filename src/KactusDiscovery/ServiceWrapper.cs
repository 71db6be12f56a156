using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre un canal WCF con sesión hacia el servicio T del servidor de aplicaciones Kactus,
    // en net.tcp://{servidor}:{puerto}/{nombre de T sin la 'I' inicial}.
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string port)
        {
            // Drops the interface's leading character, so IKNmUlhpaWCF gives the path KNmUlhpaWCF.
            string servicio = typeof(T).Name.Substring(1);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + server + ":" + port + "/" + servicio);
            // The channel opens on its first call.
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
