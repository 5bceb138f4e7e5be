/*
 * Exposes a COM-creatable application server object that passes each call on to a WCF service
 * channel and turns WCF failures into COMExceptions for COM clients. Set_Appserver must run first:
 * it saves the server and service values and opens the channel that every other method uses.
 * ProgramLogin saves its input so that InicializaServer can later rebuild the channel from the
 * saved values and replay that login. AS_ApplyUpdates, AS_GetRecords, AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL reconnect after a
 * CommunicationException and send the call once more. After a timeout, AS_GetRecords resends,
 * while AS_ApplyUpdates and EjecutarSQL reconnect without resending.
 */
using System;

using System.Runtime.InteropServices;



namespace KEd3licaBD
{
    /// <summary>
    /// COM-visible contract with a fixed GUID, so COM clients bound to it keep working while the
    /// GUID stays the same.
    /// </summary>
    [ComVisible(true), Guid("976C3188-E883-4FFC-8344-D4E14E6A4253")]
    public interface IKEd3lica
    {
        #region IAppServer Members
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int ManejoTransac(object pDataIn, out object pDataOut, out string pStError);

        #endregion
    }

    /// <summary>
    /// AutoDual exposes the class members for early-bound COM clients as well as through IDispatch,
    /// and the ProgId lets scripts and late-bound clients create the object by name.
    /// </summary>
    [Guid("F9D9462B-F4DB-470F-B7B8-C25A07DDC113"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true),
    ProgId("KEd3licaBD.KEd3lica")]

    public class KEd3lica : IKEd3lica, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel that every call uses; it is null until Set_Appserver runs, so an earlier
        /// call fails inside its try and reaches the caller as a COMException.
        /// </summary>
        ServiceReference.IKEd3licaWCF com;
        /// <summary>
        /// User-facing text appended to the exception type name for timeouts and, in some methods,
        /// communication failures; the AS_ methods and Generic join them with no separator, the
        /// other methods with two spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last login input, kept by ProgramLogin so InicializaServer can replay the same login on
        /// a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; InicializaServer reads it only to detect the
        /// 0 that ProgramLogin writes on connection failure.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Endpoint values saved by Set_Appserver and reused when a broken channel is rebuilt.
        /// </summary>
        string g_server;
        string g_service;

        public KEd3lica()
        {
        }

        /// <summary>
        /// Rebuilds the channel and replays the saved login. The service contract requires a
        /// session, so a fresh channel has no login state until the replay runs; it assumes a
        /// ProgramLogin call has already saved g_data_in.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_server, g_service);
            // Only a login result of exactly 1 counts as a refusal here; any other result lets the
            // caller go on to retry its call on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                // ProgramLogin swallows connection errors and returns 0 with 0 in p_data_out, so
                // that is checked too: a reconnect whose login cannot reach the server stops here
                // with the error text instead of retrying without a session.
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_server = valueA;
            g_service = valueB;

            // Each call replaces the channel with a new one from the discovery wrapper; the
            // previous channel, which may be faulted, is aborted to release its connection.
            if (this.com != null)
                ((System.ServiceModel.IClientChannel)this.com).Abort();
            var discovery = new KactusDiscovery.ServiceWrapper<ServiceReference.IKEd3licaWCF>(valueA, valueB);
            this.com = discovery.Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }


        #region IAppServer: public members
        /// <summary>
        /// A CommunicationException triggers one reconnect and resend; that resend runs inside the
        /// catch block, so an exception it throws is not handled by the sibling catches and reaches
        /// the caller as it is.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object _return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // COM callers get DBNull.Value, which marshals as a null variant, rather than a
                // null reference.
                if (_return == null)
                    return DBNull.Value;
                return _return;
            }
            catch (System.ServiceModel.FaultException ex) {
                // A FaultException is an error reported by the service over a working channel, so
                // it is passed on without reconnecting.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException) {
                InicializaServer();

                object _return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (_return == null)
                    return DBNull.Value;
                return _return;
            }
            catch (TimeoutException ex) {
                // The server may have applied the delta before the reply timed out, so it is not
                // sent again: the session is restored and the caller gets the inactivity message.
                InicializaServer();

                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                // The type name is joined directly to the message, e.g. an InvalidCastException
                // becomes "System.InvalidCastException" followed at once by its message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The contract takes CommandText as a string and Params as object[], so both are
        /// normalized first. For example, Params = DBNull becomes "", then [""]; Params = 5 becomes
        /// [5]; an object[] {1, 2} is sent unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] arrParam;
            if (Params is object[] && !(Params is DBNull))
            {
                arrParam = (object[])Params;
            }
            else
            {
                arrParam = new object[1];
                arrParam[0] = Params;
            }

            try
            {
                object dataset = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParam, ref OwnerData);
                // The caller's Params comes back as "", not as the array the service may have
                // changed.
                Params = "";
                return dataset;
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException) {
                InicializaServer();

                object dataset = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParam, ref OwnerData);
                Params = "";
                return dataset;
            }
            catch (TimeoutException) {
                InicializaServer();

                object dataset = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParam, ref OwnerData);
                Params = "";
                return dataset;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A DBNull Data is sent as [""]; any other value must already be an object[].
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrParam;

            // This cast runs before the try, so a Data value of another type surfaces as an
            // InvalidCastException rather than a COMException.
            if (!(Data is DBNull))
                arrParam = (object[])Data;
            else
            {
                arrParam = new object[1];
                arrParam[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrParam);
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException) {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, arrParam);
            }
            catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: reconnect and resend once on a communication
        /// failure, and no resend on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException) {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex) {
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
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException) {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex) {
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
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException) {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Communication failures are not retried here: the caller gets a COMException carrying the
        /// original message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion


        /// <summary>
        /// Connection failures and timeouts do not throw. The method returns 0 and sets p_data_out
        /// to the int 0, with the error text in p_txtError. Faults and other errors become
        /// COMExceptions.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // This is saved before the cast and the call, so even a login that fails or has a
                // bad input replaces what InicializaServer will replay.
                g_data_in = p_data_in;

                object[] p_dataIN = (object[])p_data_in;
                object[] p_dataOUT;


                int iret = com.ProgramLogin(p_dataIN, out p_dataOUT, out p_txtError);

                p_data_out = p_dataOUT;

                return iret;
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex) {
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
        /// A DBNull input is sent as [""]. Any other value is cast before the try, so it must be an
        /// object[] or an InvalidCastException escapes unwrapped.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pArrIn;
            if (pDataIN is DBNull)
            {
                pArrIn = new object[1];
                pArrIn[0] = "";
            }
            else
            {
                pArrIn = (object[])pDataIN;
            }

            try
            {
                object[] ret_pDataOUT;
                int iret = com.Generic(pArrIn, out ret_pDataOUT);
                pDataOUT = ret_pDataOUT;

                return iret;
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                // Generic does not reconnect; a broken channel stays in place until a method that
                // calls InicializaServer replaces it.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }

        }

        /// <summary>
        /// Returns the server's date and time. None of the failures here lead to a reconnect; each
        /// becomes a COMException.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Follows the same forward-and-wrap pattern, with no reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast to object[] runs inside the try, so a wrong input type becomes a COMException
        /// that starts with the InvalidCastException type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pArreglo = (object[])pArrPrograma;
                object[] pRetArreglo;
                com.BuscarPathProgramaArreglo(pArreglo, pStParams, pStTipUsua, pStCodUsua, out pRetArreglo);
                pDataOUT = pRetArreglo;
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// The return value is the service's integer result, passed through unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pArreglo = (object[])pDataIN;
                return com.GenerarRMT(pArreglo);
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// The input must be an object[]; a wrong type is reported through the general catch.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pArreglo = (object[])pDataIN;
                com.AsignaEmpresa(pArreglo);
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// After a CommunicationException, the channel is rebuilt and the statement is sent once
        /// more; on a timeout, it is not resent.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pArrIn = (object[])pDataIN;
                object[] pArrOut;
                int iret = com.EjecutarSQL(pArrIn, out pArrOut, out pStError);
                pDataOUT = pArrOut;

                return iret;
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException) {

                InicializaServer();

                // The input is cast again because the variables declared in the try block are not
                // in scope in this catch.
                object[] pArrIn = (object[])pDataIN;
                object[] pArrOut;
                int iret = com.EjecutarSQL(pArrIn, out pArrOut, out pStError);
                pDataOUT = pArrOut;
                return iret;
            }
            catch (TimeoutException ex) {
                // The statement may have run on the server before the reply timed out, so it is
                // not sent again: the session is restored and the caller gets the inactivity message.
                InicializaServer();

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Communication failures are not retried here, so an interrupted transaction call is never
        /// sent a second time by this wrapper.
        /// </summary>
        public int ManejoTransac(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pArrIn = (object[])pDataIn;
                object[] pArrOut;
                int iret = com.ManejoTransac(pArrIn, out pArrOut, out pStError);
                pDataOut = pArrOut;
                return iret;
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }


        public void Dispose()
        {
            if (this.com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)this.com;
                // WCF throws if Close is called on a faulted channel, so a faulted channel is
                // aborted instead; any other state gets a graceful Close that ends the session.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }


    }
}
