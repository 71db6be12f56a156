/*
 * Tests KNmUlhpa against the Servidor stub. Each test gets a fresh host on a free loopback port
 * with the providers Empleados and Nomina, and a client already logged in as admin. Dispose tears
 * both down and resets the static Demora. The tests check that arguments reach the server and
 * answers come back, that server faults and timeouts arrive as COMException, and that the client
 * recovers after the host restarts.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmUlhpaBD;
using KNmUlhpaWCF;
using Xunit;

namespace KNmUlhpaBD.Tests
{
    // Cada prueba usa KNmUlhpa como el cliente COM: Set_Appserver, ProgramLogin y la llamada,
    // contra el servidor de aplicaciones de reemplazo abierto en un puerto libre.
    public class PruebasKNmUlhpa : IDisposable
    {
        /// <summary>
        /// Kept so that ReiniciarServidor reopens the host on the same port the client's channel
        /// already points to.
        /// </summary>
        private readonly int puerto;
        private ServiceHost host;
        private readonly KNmUlhpa cliente;
        private object datos;
        private string error;
        /// <summary>
        /// The stub echoes OwnerData into its answers, which is why AS_GetParams and AS_RowRequest
        /// results end in "|o".
        /// </summary>
        private object ownerData = "o";

        public PruebasKNmUlhpa()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped so that the ServiceHost
            // can bind that same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servidor.Abrir(puerto, "Empleados", "Nomina");
            cliente = Conectar();
            // The stub keeps the user per session, so every call on cliente depends on this login;
            // clients made later with Conectar start without one.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "admin", "clave" }, out datos, out error));
        }

        public void Dispose()
        {
            cliente.Dispose();
            host.Close();
            // Demora is static and shared by every session, so leaving it at 2 s would make later
            // tests sleep and time out.
            Servidor.Demora = TimeSpan.Zero;
        }

        private KNmUlhpa Conectar()
        {
            KNmUlhpa nuevo = new KNmUlhpa();
            nuevo.Set_Appserver("localhost", puerto.ToString());
            return nuevo;
        }

        // El servidor tarda 2 s y el canal del cliente espera 1 s.
        private void AgotarTiempo()
        {
            Servidor.Demora = TimeSpan.FromSeconds(2);
            // Reads the client's private field "com" by reflection; if that field is renamed,
            // GetField returns null and this line throws NullReferenceException.
            object canal = typeof(KNmUlhpa).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cliente);
            ((IContextChannel)canal).OperationTimeout = TimeSpan.FromSeconds(1);
        }

        private void ReiniciarServidor()
        {
            host.Close();
            // Closing the host drops the session, so the stub forgets the logged-in user and the
            // client's channel is broken.
            host = Servidor.Abrir(puerto, "Empleados", "Nomina");
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYRechazaClaveVacia()
        {
            // datos still holds the constructor's login answer, which the stub fills with the user
            // name.
            Assert.Equal(new object[] { "admin" }, (object[])datos);
            // A separate client is used so the rejected empty password leaves cliente's session
            // intact.
            Assert.Equal(1, Conectar().ProgramLogin(new object[] { "admin", "" }, out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
            ReiniciarServidor();
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "admin", "clave" }, out datos, out error));
        }

        [Fact]
        public void AS_GetRecords_EnviaParametrosYDevuelveRegistros()
        {
            int registros;
            object parametros = new object[] { "a", 1 };
            // Two parameters give "a,1" on the server and RecsOut 2; afterwards the client leaves
            // an empty string in parametros.
            Assert.Equal("Empleados|select|a,1", cliente.AS_GetRecords("Empleados", -1, out registros, 0, "select", ref parametros, ref ownerData));
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);
            parametros = DBNull.Value;
            // DBNull.Value reaches the server as one empty parameter, and a null command text adds
            // nothing, so the result is "Empleados||" with 1 record.
            Assert.Equal("Empleados||", cliente.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Equal(1, registros);
            parametros = 7;
            // A single value that is not an array is sent as a one-element parameter list.
            Assert.Equal("Empleados|x|7", cliente.AS_GetRecords("Empleados", -1, out registros, 0, "x", ref parametros, ref ownerData));
            Assert.Equal(1, registros);
        }

        [Fact]
        public void AS_ApplyUpdates_RespuestaNulaEsDBNull()
        {
            int errores;
            // The stub returns null, and the client turns that into DBNull.Value.
            Assert.Same(DBNull.Value, cliente.AS_ApplyUpdates("Empleados", "delta", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            AgotarTiempo();
            // Now the server sleeps 2 s against a 1 s client timeout, and the client reports that
            // timeout as a COMException.
            Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("Empleados", "delta", 0, out errores, ref ownerData));
        }

        [Fact]
        public void AS_GetProviderNames_Y_AS_GetParams()
        {
            Assert.Equal("Empleados,Nomina", cliente.AS_GetProviderNames());
            Assert.Equal("Nomina|o", cliente.AS_GetParams("Nomina", ref ownerData));
        }

        [Fact]
        public void AS_DataRequest_Y_AS_RowRequest()
        {
            // DBNull.Value yields nothing after the bar, while an array is joined element by
            // element.
            Assert.Equal("Empleados|", cliente.AS_DataRequest("Empleados", DBNull.Value));
            Assert.Equal("Empleados|a,b", cliente.AS_DataRequest("Empleados", new object[] { "a", "b" }));
            Assert.Equal("Empleados|fila|2|o", cliente.AS_RowRequest("Empleados", "fila", 2, ref ownerData));
        }

        [Fact]
        public void AS_Execute_ActualizaParams()
        {
            object parametros = "x";
            cliente.AS_Execute("Nomina", "update nomina", ref parametros, ref ownerData);
            Assert.Equal("update nomina", parametros);
        }

        [Fact]
        public void Generic_Y_EjecutarSQL()
        {
            // The DBNull.Value input reaches the stub as a one-element array holding "", which
            // Generic echoes back with its length 1.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])datos);
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("La sentencia SQL está vacía", error);
            AgotarTiempo();
            Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "update nomina" }, out datos, out error));
        }

        [Fact]
        public void BuscarFechaServidor_Y_GenerarRMT()
        {
            // Client and stub run on the same machine, so a one-minute window around the local
            // clock is enough.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresa_BuscarPathProgramaArreglo_Y_ActualizarSalidas()
        {
            cliente.AsignaEmpresa(new object[] { "E01" });
            cliente.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "A", "U7", out datos);
            // The stub builds each path as empresa/user code/program, using the E01 stored by
            // AsignaEmpresa in this session.
            Assert.Equal(new object[] { "E01/U7/P1", "E01/U7/P2" }, (object[])datos);
            // The stub only writes to the console here, so the test checks only that no exception
            // is thrown.
            cliente.ActualizarSalidas("P1");
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            // A new client that has not logged in gets the stub's fault, and its text becomes the
            // COMException message.
            Assert.Equal("El usuario debe ingresar nuevamente", Assert.Throws<COMException>(() => Conectar().AS_GetProviderNames()).Message);
            // "Otro" is not one of the providers given to Abrir.
            Assert.Equal("El proveedor Otro no existe", Assert.Throws<COMException>(() => cliente.AS_GetParams("Otro", ref ownerData)).Message);
        }

        [Fact]
        public void ConexionCaida_ReconectaEIngresaDeNuevo()
        {
            int registros;
            object parametros = "p";
            ReiniciarServidor();
            // The restarted stub has no user for this session, so this success shows that the
            // client reconnected and logged in again on its own.
            Assert.Equal("Empleados|select|p", cliente.AS_GetRecords("Empleados", -1, out registros, 0, "select", ref parametros, ref ownerData));
            // En Mono la conexión caída llega como TimeoutException: EjecutarSQL no reenvía la sentencia,
            // pero reconecta e ingresa de nuevo, y la siguiente llamada funciona.
            ReiniciarServidor();
            Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            cliente.Dispose();
            // After Dispose the channel is closed, and any further call fails with a COMException.
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }
    }
}
