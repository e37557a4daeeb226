/*
 * Adapts COM callers to a session-based WCF service. Each public method converts COM variants,
 * such as DBNull or single values, into the object arrays the service contract expects. It then
 * forwards the call over one shared channel and turns failures into COMException. Set_Appserver
 * opens the channel and ProgramLogin must follow it, because both store their inputs in fields
 * that InicializaServer replays to reconnect. On a CommunicationException, some methods reconnect
 * this way and repeat the call once, while others only report the failure. Dispose closes or
 * aborts the channel depending on its state.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

using KNmRoninBD.ServiceReference;


namespace KNmRoninBD
{
    /// <summary>
    /// Registered for COM under the ProgId and GUID below. AutoDual generates a class interface
    /// that exposes the public members to both early-bound and late-bound callers.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("37F7D4CD-62BF-4EDE-B34D-97EF244B3335")]
    [ProgId("KNmRoninBD.KNmRonin")]
    public class KNmRonin : IKNmRonin, Midas.IAppServer, IDisposable
    {
        #region miembros
        /// <summary>
        /// Proxy for the service channel. It is null until Set_Appserver runs, and it is replaced,
        /// with the old one aborted, on every reconnect. Every remote call goes through it.
        /// </summary>
        private IRoninWcfService com;
        /// <summary>
        /// Appended to the exception type name when a timeout, and in several methods a
        /// communication failure, is reported to the COM caller.
        /// </summary>
        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion
        #region Clases IDisposable, InicializaServer, Set_Appserver y OnChannelFaulted

        /// <summary>
        /// COM creation needs a public parameterless constructor. No channel exists yet, so
        /// Set_Appserver must be called before any other member.
        /// </summary>
        public KNmRonin()
        {

        }

        /// <summary>
        /// Reconnects by replaying the last Set_Appserver values and the last ProgramLogin input
        /// held in the fields below. A login result of 1 throws with the server's error text. A
        /// result of 0 lets the caller go on and repeat its request, and ProgramLogin also returns
        /// 0 when the login itself hits a communication failure or timeout.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Last login input and output, kept so InicializaServer can log in again on a fresh
        /// channel.
        /// </summary>
        private object g_data_in, g_data_out;
        /// <summary>
        /// Last login error text and the two Set_Appserver values, reused by InicializaServer.
        /// </summary>
        private string g_Txterror, g_valueA, g_valueB;

        /// <summary>
        /// Stores both values for later reconnects and opens a new channel. The previous channel is
        /// aborted first, as it may be broken.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            if (com != null) { ((IClientChannel)com).Abort(); }
            // Only the wrapper's Channel is kept. ProgramLogin must be called after this so that
            // InicializaServer has login input to replay.
            com = new ServiceWrapper<IRoninWcfService>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            // Nothing to release if Set_Appserver was never called.
            if (com != null)
            {
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead. Any other state gets an orderly Close.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion

        #region Midas.IAppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,
                                        out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must stay first. A
            // fault raised by the server is then passed on as a COMException and is not treated as
            // a broken connection to retry.
            try
            {
                // A null result becomes DBNull.Value, so the COM caller receives a null variant
                // instead of a null reference.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (FaultException e)
            {
                // Server faults pass on only their message, while the other catches prefix the
                // exception type name.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The connection broke, so the code reconnects, logs in again and sends the same
                // delta once more. This second call is outside the try, so a failure here reaches
                // the caller as thrown, without COMException wrapping.
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (TimeoutException te)
            {
                // The server may already have applied the delta, so it is not sent again.
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                // Any other failure puts its full type name, directly followed by its message,
                // into the COMException.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut,
          int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null command text and a DBNull Params are both turned into empty strings before
            // Params is wrapped below.
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }
            object[] ActualParams;
            // The contract takes an object[]. An array passes through unchanged and any other
            // value is wrapped. For example, DBNull gives [""], 5 gives [5], and a three-item
            // object[] is sent as is.
            if (Params is object[])
            {
                ActualParams = (object[])Params;
            }
            else
            {
                ActualParams = new object[1];
                ActualParams[0] = Params;
            }
            object value;
            try
            {
                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                                   CommandText, ref ActualParams, ref OwnerData);
                Params = "";    //Siempre lo seteo para que no genere un error 80040E49 error en COM+ 
                return value;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                                   CommandText, ref ActualParams, ref OwnerData);
                Params = "";    //Siempre lo seteo para que no genere un error 80040E49 error en COM+ 
                return value;
            }
            catch (TimeoutException)
            {
                // Unlike the other AS_ methods, a timeout here also reconnects and reads again,
                // the same path as a communication failure.
                InicializaServer();
                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                                   CommandText, ref ActualParams, ref OwnerData);
                Params = "";    //Siempre lo seteo para que no genere un error 80040E49 error en COM+ 
                return value;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] paramIn;

            // A DBNull request is sent as a one-element array holding an empty string, and any
            // other value must already be an object[]. This cast runs before the try, so a
            // mismatched type surfaces as an unwrapped InvalidCastException.
            if (Data is DBNull)
            {
                paramIn = new object[1];
                paramIn[0] = "";
            }
            else
            {
                paramIn = (object[])Data;
            }

            try
            {
                return com.AS_DataRequest(ProviderName, paramIn);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, paramIn);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect-and-repeat path as AS_ApplyUpdates. The request takes no
                // arguments, so the repeat is identical.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // Stored before the cast so that InicializaServer can replay this same login after
                // a reconnect.
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;//el err 13 mismatch puede generarse directo en este asignacion, ej el tipo de variable recibido por KRON no es de tipo object[]
                object[] pDataOUT;
                int retorno = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Connection failures come back through the out parameters instead of an
                // exception. The output becomes a boxed 0, the error text becomes the exception
                // message, and the result is 0.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN_A;
            // As in AS_DataRequest, DBNull becomes [""], and the cast of any other value runs
            // outside the try.
            if (pDataIN is DBNull)
            {
                pDataIN_A = new object[1];
                pDataIN_A[0] = "";
            }
            else
            {
                pDataIN_A = (object[])pDataIN;
            }

            try
            {
                object[] pDataOUT_A;
                int retorno = com.Generic(pDataIN_A, out pDataOUT_A);
                pDataOUT = pDataOUT_A;
                return retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A communication failure is reported with the inactivity message instead of
                // reconnecting.
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region Recursos Humanos
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, the type name and the text are separated by two spaces, unlike in
                // the AS_ methods.
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The program array must be an object[]. The cast is inside the try, so a mismatch
                // becomes a COMException carrying the InvalidCastException type name, two spaces
                // and its message.
                object[] avarDatosIn = (object[])pArrPrograma;
                object[] avarDatosOut;
                com.BuscarPathProgramaArreglo(avarDatosIn, pStParams, pStTipUsua, pStCodUsua, out avarDatosOut);
                pDataOUT = avarDatosOut;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer result is returned unchanged. Any exception raised inside
                // this try, including a wrong argument type, ends as a COMException.
                object[] pDataIN_A = (object[])pDataIN;

                return com.GenerarRMT(pDataIN_A);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // There is no reconnect on failure. A communication failure or timeout is reported
                // with the inactivity message.
                object[] pDataIN_A = (object[])pDataIN;
                com.AsignaEmpresa(pDataIN_A);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Communication failures reconnect and run the statement a second time. A timeout is not
        /// retried, because the server may already have run the statement.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] paramIn = (object[])pDataIN;
                object[] paramOut;
                int retorno = com.EjecutarSQL(paramIn, out paramOut, out pStError);
                pDataOUT = paramOut;
                return retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect, then rebuild the arrays and run the statement once more. As in the
                // other retry paths, a second failure is not wrapped.
                InicializaServer();
                object[] paramIn = (object[])pDataIN;
                object[] paramOut;
                int retorno = com.EjecutarSQL(paramIn, out paramOut, out pStError);
                pDataOUT = paramOut;
                return retorno;
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
    }

}
