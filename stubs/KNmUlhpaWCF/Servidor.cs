// Stand-in for the Kactus application server, which can't be had here: a plain WCF host of the
// IKNmUlhpaWCF contract whose answers are computed from each call's own arguments.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmUlhpaBD.ServiceReference;

namespace KNmUlhpaWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKNmUlhpaWCF
    {
        private static string[] proveedores = new string[0];
        // Lo que tarda el servidor en aplicar cambios y en ejecutar SQL.
        public static TimeSpan Demora = TimeSpan.Zero;
        private string usuario = null;
        private object empresa = null;

        public static ServiceHost Abrir(int puerto, params string[] nombresProveedores)
        {
            proveedores = nombresProveedores;
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IKNmUlhpaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KNmUlhpaWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Servidor KNmUlhpaWCF escuchando en el puerto " + args[0] + ", Enter para terminar");
            Console.ReadLine();
            host.Close();
        }

        private void Verificar()
        {
            if (usuario == null)
                throw new FaultException("El usuario debe ingresar nuevamente");
        }

        private void Verificar(string ProviderName)
        {
            Verificar();
            if (!proveedores.Contains(ProviderName))
                throw new FaultException("El proveedor " + ProviderName + " no existe");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Verificar(ProviderName);
            Thread.Sleep(Demora);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Verificar(ProviderName);
            RecsOut = Params.Length;
            return ProviderName + "|" + CommandText + "|" + string.Join(",", Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Verificar(ProviderName);
            return ProviderName + "|" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Verificar();
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Verificar(ProviderName);
            return ProviderName + "|" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Verificar(ProviderName);
            return ProviderName + "|" + Row + "|" + RequestType + "|" + OwnerData;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Verificar(ProviderName);
            Params = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pDataOUT = null;
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Verificar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Verificar();
            Console.WriteLine("ActualizarSalidas " + pStCodProg + " " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = pArrPrograma.Select(programa => (object)(empresa + "/" + pStCodUsua + "/" + programa)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Verificar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Verificar();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verificar();
            string sentencia = pDataIN[0] as string;
            if (string.IsNullOrEmpty(sentencia))
            {
                pDataOUT = null;
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            Thread.Sleep(Demora);
            pDataOUT = new object[] { sentencia };
            pStError = "";
            return 0;
        }
    }
}
