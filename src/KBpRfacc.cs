/*
 * Exposes a COM class that forwards each call to a session-based WCF channel built by
 * ServiceWrapper from a host and port: the Midas.IAppServer data-provider calls and the business
 * operations alike. Callers first call Set_Appserver to create the channel, then ProgramLogin. The
 * login input is kept with the host and port so InicializaServer can rebuild the channel and log
 * in again. Each method converts COM-style arguments such as DBNull or a plain object into the
 * object arrays the WCF contract expects, and reports service errors as COMException. Some methods
 * reconnect and retry once on communication errors or timeouts; the others report a fixed
 * inactivity message instead.
 */
using System;
using System.ServiceModel;
using KactusDiscovery;
using System.Runtime.InteropServices;
using KBpRfaccBD.ServiceReference;

namespace KBpRfaccBD
{
    /// <summary>
    /// AutoDual exposes the class members through a dual interface, so both late-bound and
    /// early-bound COM clients can call them; the GUID and ProgId are the registration identities.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("9FA37060-62E6-4E85-8736-3BCDCE3CE2FD")]
    [ProgId("KBpRfaccBD.KBpRfacc")]

    public class KBpRfacc : IKBpRfacc, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced on every Set_Appserver call, including reconnects from InicializaServer; the
        /// old channel is shut down first.
        /// </summary>
        IKBpRfaccWCF com;
        /// <summary>
        /// Login input from the last ProgramLogin call, replayed by InicializaServer after a
        /// reconnect; it stays null until ProgramLogin runs.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of a replayed login; only g_Txterror is read, and only
        /// when the replay returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Fixed text appended after the exception type name when a timeout or communication error
        /// is reported instead of retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last address passed to Set_Appserver, reused by InicializaServer to rebuild the channel
        /// to the same endpoint.
        /// </summary>
        string g_host;
        string g_port;

        #region IAppServer Members


        /// <summary>
        /// Sends a delta to the service. A communication error or timeout causes one reconnect and
        /// login through InicializaServer, then a single repeat of the call; if the repeat fails
        /// too, its exception propagates as it is rather than as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a null
                // variant.
                if (x == null)
                    return DBNull.Value;
                else
                    return x;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so its catch has to come
                // first; server-side faults are reported with their message and never trigger a
                // reconnect.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (x == null)
                    return DBNull.Value;
                else
                    return x;

            }
            catch (System.TimeoutException)
            {
               InicializaServer();
               object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (x == null)
                    return DBNull.Value;
                else
                    return x;
            }
            catch (Exception ex)
            {
                // Other errors carry the exception type name directly followed by its message,
                // with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Fetches records after normalising the arguments. A null CommandText becomes an empty
        /// string, and Params is always sent as an array: DBNull becomes { "" }, 5 becomes { 5 },
        /// and an existing object[] is passed as is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] arrParams;
            if (Params is object[])
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1] { Params };
            }
            try
            {  
                object x = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Whatever the service returns in arrParams is discarded; the caller's Params
                // always comes back as an empty string.
                Params = "";
                return x;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                  // Reconnect and retry once as in AS_ApplyUpdates, reusing the already normalised
                  // arrParams.
                  InicializaServer();
                  object x = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                  Params = "";
                  return x;
            }
            catch (System.TimeoutException)
            {
               
               InicializaServer();
               object x = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
               Params = "";
               return x;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. The cast runs before the try block, so another type
        /// raises InvalidCastException directly instead of a COMException. DBNull is sent as { ""
        /// }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objD;
            if (!(Data is DBNull))
            {
                objD = (object[])Data;
            }
            else
            {
                objD = new object[1] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, objD);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }  
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication errors reconnect here; a timeout is reported with the
                // inactivity message and no retry.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objD);
            }
            catch (System.TimeoutException ex)
            {
               throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {  
               throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Follows the same error policy as AS_DataRequest: one reconnect and retry on
        /// communication errors, and the inactivity message on timeout.
        /// </summary>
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
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
               throw new COMException(ex.GetType().FullName + Message);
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
                // OwnerData is passed by reference through the WCF call, so a value the service
                // sets reaches the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {   
                InicializaServer();
               return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
               throw new COMException(ex.GetType().FullName + Message);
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
                // Row is passed through unconverted, unlike Data in AS_DataRequest; error handling
                // matches AS_GetParams.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
               throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer calls, AS_Execute never reconnects. A communication error is
        /// reported with its own message, and a timeout with the inactivity text.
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
            catch (System.ServiceModel.CommunicationException ex)
            {
               throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message );
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message );
            }
        }

      
        #endregion

        #region IKBpRfacc Members

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast so InicializaServer can replay it even if this call fails.
                g_data_in = p_data_in;
                object[] arrIn = (object[])p_data_in;
                object[] data_Out;
                // The service's return code is passed back unchanged; InicializaServer treats 1 as
                // a failed login.
                int intRes = com.ProgramLogin(arrIn, out data_Out, out p_txtError);
                p_data_out = data_Out;
               return intRes;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                  // Communication errors and timeouts are not thrown: the caller gets 0, a
                  // p_data_out of 0 and the error text. Because InicializaServer treats only 1 as
                  // failure, a replayed login that fails this way lets its caller go on to retry
                  // the operation.
                  p_data_out = 0;
                  p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                  p_data_out = 0;
                  p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }


        /// <summary>
        /// DBNull input is sent as { "" } as in AS_DataRequest. Any other value must be an
        /// object[], and that cast runs outside the try.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objD;
            if (pDataIN is DBNull)
            {
                objD = new object[1] { "" };
            }
            else
            {
                objD = (object[])pDataIN;
            }
            try
            {
                object[] objDataOUT;
                int intRes = com.Generic(objD, out objDataOUT);
                pDataOUT = objDataOUT;
                return intRes;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            } 
            catch (System.ServiceModel.CommunicationException ex)
            {
                // From here on the business operations never reconnect; communication errors and
                // timeouts both report the type name followed by the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
            catch (System.ServiceModel.CommunicationException ex)
            {
                // These methods put two spaces between the type name and the text, unlike the
                // IAppServer calls above.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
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
                // The program code is sent unchanged; error reporting matches BuscarFechaServidor.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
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
                // The cast is inside the try, so a non-array pArrPrograma surfaces as a
                // COMException naming InvalidCastException.
                object[] arrIn = (object[])pArrPrograma;
                object[] objRes;
                com.BuscarPathProgramaArreglo(arrIn, pStParams, pStTipUsua, pStCodUsua, out objRes);
                pDataOUT = objRes;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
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
                // pDataIN must be an object[]; the array is passed straight through and the
                // service's integer is returned as is.
                object[] arrIn = (object[])pDataIN;
                return com.GenerarRMT(arrIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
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
                // The array is sent with no result read back, so a failure shows only as a
                // COMException.
                object[] arrIn = (object[])pDataIN;
                com.AsignaEmpresa(arrIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the request through the service and retries once after InicializaServer on
        /// communication errors or timeouts, as AS_ApplyUpdates does.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrIn = (object[])pDataIN;
                object[] data_Out;
                int intRes = com.EjecutarSQL(arrIn, out data_Out, out pStError);
                pDataOUT = data_Out;
                return intRes;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The cast and locals are repeated because those declared in the try block are out
                // of scope in the catch.
                object[] arrIn = (object[])pDataIN;
                object[] data_Out;
                int intRes = com.EjecutarSQL(arrIn, out data_Out, out pStError);
                pDataOUT = data_Out;
                return intRes;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] arrIn = (object[])pDataIN;
                object[] data_Out;
                int intRes = com.EjecutarSQL(arrIn, out data_Out, out pStError);
                pDataOUT = data_Out;
                return intRes;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the channel from the saved host and port, then replays the saved login. A login
        /// result of 1 raises a COMException with the service's error text. Any other result,
        /// including the 0 that ProgramLogin returns on a caught communication error, lets the
        /// caller continue with its retry.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_host, g_port);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        #region Set_Appserver
        /// <summary>
        /// Host and port are stored before the channel is rebuilt so InicializaServer can later
        /// reconnect to the same endpoint; no login happens here.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            // The contract requires a session, so every new channel needs its own login before
            // session calls work. The channel it replaces is shut down as Dispose does.
            Dispose();
            com =
                new ServiceWrapper<IKBpRfaccWCF>(host, port)
                .Channel;
        }
        #endregion

        #region Events
        void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Aborts a faulted channel rather than closing it, since Close on a faulted WCF channel
        /// throws. com is not cleared, so Set_Appserver overwrites it right after calling this.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }

        #endregion

    }
}
