/*
 * Exposes a COM-visible facade that forwards each call from a COM client to a remote service
 * channel. It converts loosely typed COM arguments into the object[] shapes the service contract
 * expects and turns service failures into COMException. Set_Appserver must run first, because it
 * records the server and port and creates the channel every other method calls through.
 * ProgramLogin keeps its input so that InicializaServer can rebuild the channel and replay the
 * login after a communication or timeout failure. Several methods then repeat their call once on
 * the new channel, while others report the failure straight away.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KNmSolceBD.ServiceReference;
using Midas;

namespace KNmSolceBD
{
    #region Interfaz

    /// <summary>
    /// COM contract for the facade; the fixed Guid keeps the interface identity stable for
    /// registered COM clients.
    /// </summary>
    [Guid("3C30E1A9-2427-46A9-B4DC-F55F4EB422ED")]
    [ComVisible(true)]
    public interface IKNmSolce
    {
        #region "AppServer"
        void Set_Appserver(string pStServidor, string pStPuerto);
        #endregion "AppServer"

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    #endregion
    #region Fachada

    /// <summary>
    /// AutoDual exposes the class members for both early- and late-bound COM callers, and the
    /// ProgId lets clients create it by name.
    /// </summary>
    [Guid("986108E0-351F-405E-A2F3-B901FFA00DE2")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmSolceBD.KNmSolce")]
    public class KNmSolce : IKNmSolce, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the remote service; stays null until Set_Appserver runs, so any call made
        /// before then fails inside its try block.
        /// </summary>
        private IProgramGatewayService com;        
        /// <summary>
        /// Fixed session-inactivity text that several catch blocks report in place of the
        /// exception's own message.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input kept from the last ProgramLogin call so InicializaServer can log in again
        /// after the channel is recreated.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Receives the login output during a reconnect; nothing else in this class reads it.
        /// </summary>
        private Object g_data_out;
        /// <summary>
        /// Error text from the reconnect login; InicializaServer throws it as the COMException
        /// message when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Server and port kept from Set_Appserver so InicializaServer can rebuild the channel with
        /// the same endpoint.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        /// <summary>
        /// After a communication or timeout failure, reconnects and repeats the update once. The
        /// repeat runs inside the catch block, so an exception from it reaches the caller
        /// unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null service result is returned as DBNull.Value, so the COM caller receives a
                // database-null variant rather than a null reference.
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (System.ServiceModel.FaultException e)
            {
                // Service faults keep only their message, with no type name in front.
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }

            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (Exception e)
            {
                // Any other exception is reported as its full type name followed directly by its
                // message, with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalises CommandText and Params into the non-null string and object[] the contract
        /// takes, then fetches records. Communication and timeout failures both trigger a reconnect
        /// and one repeat.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes an empty string, which the next step wraps into a
            // one-element array.
            if (Params is DBNull)
            {
                Params = "";
            }
            var arrParams = Params as object[];

            // Any Params that is not already an array is wrapped as a single element. For example,
            // DBNull becomes [""], "x" becomes ["x"], and an existing object[] {1, 2} is passed
            // through unchanged.
            if (arrParams == null || Params is DBNull)
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // The caller's Params is reset to an empty string after the call, so whatever the
                // service wrote back into arrParams is not returned through the ref argument.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The cast of Data runs before the try block, so a non-array, non-DBNull argument raises
        /// InvalidCastException directly instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] dataarr;
            if (!(Data is DBNull))
            {
                dataarr = (object[])Data;
            }
            else
            {
                // A DBNull Data is sent as the one-element array [""].
                dataarr = new object[1];
                dataarr[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, dataarr);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A communication failure reconnects and repeats the request once. A timeout is
                // not retried and is reported with the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataarr);
            }
            catch (System.TimeoutException e)
            {
                // Timeouts report the exception type name followed by the inactivity text rather
                // than the timeout's own message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: reconnect and repeat once on a communication failure,
        /// and report a timeout with the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and repeats once on a communication failure; a timeout is reported with the
        /// inactivity message.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and repeats once on a communication failure; a timeout is reported with the
        /// inactivity message.
        /// </summary>
        public object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a communication failure here is not retried and is
        /// reported with its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Stores the input before calling the service, so that a later InicializaServer can replay
        /// this login. Communication and timeout failures do not throw: they return 0, set
        /// p_data_out to 0 and put the exception message in p_txtError.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Assigned before the cast and the call, so the value is stored even when the
                // login itself then fails.
                g_data_in = p_data_in; 
                var pDataIN = (object[])p_data_in;
                object[] piDataOut;

                var result = com.ProgramLogin(pDataIN, out piDataOut, out p_txtError);

                p_data_out = piDataOut;
                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        /// <summary>
        /// A DBNull input is sent as [""]. Every communication or timeout failure is reported with
        /// the inactivity message, and none is retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data_in;
            if (pDataIN is DBNull)
            {
                data_in = new object[1];
                data_in[0] = "";
            }
            else
            {
                data_in = (object[])pDataIN;
            }
            try
            {
                object[] data_out;
                var result = com.Generic(data_in, out data_out);
                pDataOUT = data_out;
                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }        
        /// <summary>
        /// Returns the service's date and time. All error texts here join the type name and the
        /// message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Passes the code straight through; communication and timeout failures are reported with
        /// the inactivity message and are not retried.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The program array is cast to object[] inside the try block, so a wrong type surfaces as
        /// a COMException carrying the InvalidCastException name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                var arrObj = (object[])pArrPrograma;
                object[] data_out;
                com.BuscarPathProgramaArreglo(arrObj, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;
            }
            catch (System.ServiceModel.FaultException e)
            {

                throw new COMException(e.Message);
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Casts the input to object[] and returns the service's integer result; it does not
        /// reconnect on failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] data_in;

                data_in = (object[])pDataIN;

                return com.GenerarRMT(data_in);
            }
            catch (System.ServiceModel.FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Casts the input to object[] and forwards it; it does not reconnect on failure.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                var data_in = (object[])pDataIN;
                com.AsignaEmpresa(data_in);
            }
            catch (System.ServiceModel.FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Casts the input, runs the call, and copies the service's output array and error text to
        /// the out arguments. Communication and timeout failures reconnect and repeat the whole
        /// call once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                object[] data_in;
                data_in = (object[])pDataIN;
                object[] data_out;
                var result = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The cast is repeated here because the try block's local variables are out of
                // scope in the catch block.
                object[] data_in;
                data_in = (object[])pDataIN;
                object[] data_out;
                var result = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] data_in;
                data_in = (object[])pDataIN;
                object[] data_out;
                var result = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #region "AppServer"
        /// <summary>
        /// Recreates the channel with the stored endpoint, then replays the last login. It throws
        /// only when that login returns 1. A communication or timeout failure during the replay
        /// makes ProgramLogin return 0, so the caller's retry still goes ahead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);          
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
           
        }
        /// <summary>
        /// Stores the endpoint for later reconnects and replaces the active channel with a new one
        /// built for this server and port.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            com = (new ServiceWrapper<IProgramGatewayService>(pStServidor, pStPuerto)).Channel;
        }
        #endregion "AppServer"

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// WCF's Close on a faulted channel throws, so a faulted channel is aborted and any other
        /// channel is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }
        }
    }
    #endregion
}
