/*
 * Exposes a COM-visible client that forwards IAppServer-style data provider calls and a set of
 * application calls to a session-based WCF service, turning each failure into a COMException for
 * COM callers. Set_Appserver builds the channel from a server and port, and ProgramLogin opens the
 * session and keeps its input so the client can log in again later. When a call fails with a
 * CommunicationException, several methods rebuild the channel, repeat the login through
 * InicializaServer and retry the call once; the others only report the failure. FaultException
 * derives from CommunicationException, so it is caught first and server faults are reported
 * without reconnecting.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmUlhpaBD
{
    /// <summary>
    /// COM interface for the application calls beyond the data provider ones. Every member but
    /// Set_Appserver is carried out by the same-named call on the service channel, with object
    /// parameters cast to or wrapped in object arrays.
    /// </summary>
    [Guid("C59BEA9D-D891-4D20-9661-9ACBE6B9EDE4")]
    [ComVisible(true)]
    public interface IAppClientFacade
    {

        void Set_Appserver(string servidor, string puerto);
        /// <summary>
        /// A result of 1 is treated as a failed login by InicializaServer, and the local catch
        /// blocks also return 1 with the reason in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// COM class registered under this ProgId; AutoDual exposes all its public members, the
    /// IAppServer ones included, to COM callers. Set_Appserver must run before any service call,
    /// since the channel field is only assigned there.
    /// </summary>
    [ProgId("KNmUlhpaBD.KNmUlhpa")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("043CF90C-AB96-4BD7-89CE-D946FFBDA309")]
    [ComVisible(true)]
    public class KNmUlhpa : IAppClientFacade, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service, whose contract requires a session; it is replaced on every
        /// Set_Appserver call, so a rebuilt channel starts a new session that needs a fresh login.
        /// </summary>
        private ServiceReference.IKNmUlhpaWCF com;

        /// <summary>
        /// Inactivity-timeout text asking the user to log in again; it is appended to the exception
        /// type name when a timeout or, in some methods, a communication error is reported.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input from the last ProgramLogin call, replayed by InicializaServer when
        /// reconnecting; g_data_out and g_Txterror only receive the replay's outputs.
        /// </summary>
        private object g_data_in = null;
        private object g_data_out = null;
        private string g_Txterror = null;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused to rebuild the channel.
        /// </summary>
        private string g_servidor = null;
        private string g_puerto = null;


        /// <summary>
        /// Leaves the channel unset; callers go through Set_Appserver and ProgramLogin before
        /// anything else.
        /// </summary>
        public KNmUlhpa()
        {

        }

        /// <summary>
        /// Rebuilds the channel with the saved server and port, then logs in again with the saved
        /// login input. ProgramLogin turns communication and timeout errors into a result of 1, so
        /// a failed reconnect surfaces here as a COMException carrying that error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Same error handling as EjecutarSQL: server faults keep their message, communication
        /// errors trigger one reconnect and retry, timeouts reconnect without retrying.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes as a Null
                // variant rather than an Empty one.
                if (response == null)
                    return DBNull.Value;
                else
                    return response;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException)
            {
                // Reconnect and retry once; an exception from this retry is not caught here and
                // reaches the caller unwrapped.
                InicializaServer();
                object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (response == null)
                    return DBNull.Value;
                else
                    return response;
            }
            catch (TimeoutException Ex)
            {
                // A timeout rebuilds the session but does not retry, so the caller gets the
                // timeout message and may repeat the call on the new session.
                InicializaServer();
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // The type name and message are joined with no separator in the provider calls and
                // in Generic.
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
    string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string instead of a null CommandText, and a DBNull
            // Params becomes an empty string before wrapping.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";

            object[] parametros;
            // The service takes an object array, so a single value is wrapped: a Params of 5 is
            // sent as an array holding 5, and a DBNull one as an array holding an empty string.
            if (Params is object[])
                parametros = (object[])Params;
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }
            try
            {

                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // The caller's Params always comes back as an empty string; whatever the service
                // returns in parametros is not copied back.
                Params = "";
                return response;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();
                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return response;
            }
            catch (TimeoutException)
            {
                // Unlike the other provider calls, a timeout is handled like a communication error
                // here: reconnect and retry once.
                InicializaServer();
                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return response;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] parametros;
            // Data that is not DBNull must already be an object array; this cast sits outside the
            // try, so an InvalidCastException reaches the caller without becoming a COMException.
            if (!(Data is DBNull))
            {
                parametros = (object[])Data;

            }
            else
            {
                parametros = new object[1];
                parametros[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException)
            {
                // Reconnect and retry once, as in AS_ApplyUpdates; timeouts below are only
                // reported.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException)
            {
                // Same single retry after reconnecting as the other provider calls.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException)
            {
                // OwnerData is passed by reference to both attempts, so the caller sees what the
                // call that succeeded left in it.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        /// <summary>
        /// Unlike the other provider calls, a communication error is reported without reconnecting,
        /// so the channel stays as it was.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The login input is saved before the call, so it is kept for InicializaServer
                // even when this login fails.
                g_data_in = p_data_in;
                object[] p_data_out2;
                // The input is cast inside the try, so a non-array input is turned into a
                // COMException with only the cast message.
                int s = com.ProgramLogin((object[])p_data_in, out p_data_out2, out p_txtError);
                p_data_out = p_data_out2;
                return s;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout errors become a result of 1 with the boxed integer 0
                // as output instead of an exception; InicializaServer depends on this to report a
                // failed reconnect.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parametros;
            // A DBNull input is sent as a one-element array holding an empty string; any other
            // input must be an object array, and since this cast is outside the try a wrong type
            // reaches the caller as an InvalidCastException.
            if (pDataIN is DBNull)
            {
                parametros = new object[1];
                parametros[0] = "";

            }
            else
            {
                parametros = (object[])pDataIN;

            }


            try
            {
                object[] pDataOUT2;
                int s = com.Generic(parametros, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return s;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: communication and timeout errors are both reported with the
                // timeout message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's date and time without reconnecting on any error.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // From here to the end of the class the type name and message are separated by two
                // spaces.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUT2;
                // The program array is cast inside the try, so a non-array input is reported as a
                // COMException; pDataOUT receives the service's output array.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The result of the service call is passed back unchanged; input must be an object
                // array.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Like GenerarRMT, the input must be an object array and no reconnect is attempted
                // on any error.
                com.AsignaEmpresa((object[])pDataIN);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOU2;
                // pStError comes straight from the service; on exceptions that are rethrown, the
                // out values are never handed back.
                int s = com.EjecutarSQL((object[])pDataIN, out pDataOU2, out pStError);

                pDataOUT = pDataOU2;
                return s;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect, log in again and repeat the call once; a failure of the repeated call
                // is not caught here.
                InicializaServer();

                object[] pDataOU2;
                int s = com.EjecutarSQL((object[])pDataIN, out pDataOU2, out pStError);

                pDataOUT = pDataOU2;
                return s;
            }
            catch (TimeoutException ex)
            {
                // Rebuilds the session so the next call can succeed, but reports this one as timed
                // out.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Saving the server and port lets InicializaServer rebuild the channel later; the new
        /// channel is a new session, so ProgramLogin has to follow before data calls.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmUlhpaWCF>(servidor, puerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted because closing one in that state throws; otherwise it is
        /// closed normally. The casts rely on the channel object also implementing IClientChannel,
        /// as WCF channel proxies do.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();

            }
        }
    }

}
