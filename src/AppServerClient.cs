/*
 * Exposes a session-based WCF service to COM callers through two interfaces. Methods turn object
 * arguments into object[] where the contract needs them and turn WCF failures into COMException.
 * Set_Appserver builds the channel and keeps its two arguments, and ProgramLogin keeps its input,
 * so InicializaServer can later rebuild the channel and log in again with the same values. On a
 * communication failure or timeout, some methods reconnect and repeat the call, some reconnect and
 * then report, and others only report or return a status. Callers are expected to run
 * Set_Appserver, then ProgramLogin, before other calls.
 */
using KactusDiscovery;
using AppServerProxy.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace AppServerProxy
{
    /// <summary>
    /// COM-visible bridge between a legacy client and a session-based WCF service. Every public
    /// call forwards to the channel in the service field, which stays null until Set_Appserver
    /// runs, so calls made before it fail and come back as COMException.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("13E270DB-1FDB-4978-9c7f-762f47c8593b")]
    [ProgId("KNmDnpvpBD.KNmDnpvp")]
    public class AppServerClient : IAppServerClient, IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced by Set_Appserver on every reconnect. The old channel is aborted at that point.
        /// </summary>
        IAppServerService service = null;
        /// <summary>
        /// Last input passed to ProgramLogin, which InicializaServer replays on reconnect;
        /// g_data_out and g_Txterror receive the outputs of that replay.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Appended to the exception type's full name in communication and timeout reports. Some
        /// methods join the two directly and others insert two spaces, e.g.
        /// "System.TimeoutException" followed by this text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Arguments of the most recent Set_Appserver call, kept so InicializaServer can build an
        /// equivalent channel.
        /// </summary>
        string g_valueA;
        string g_valueB;

        public AppServerClient()
        {

        }

        /// <summary>
        /// Reconnects with the stored Set_Appserver arguments and logs in again with the stored
        /// login input. A login that returns 1 is raised as COMException carrying the service's
        /// error text. Any other result, including the 0 that ProgramLogin returns on a
        /// communication failure or timeout, lets the caller go on with the new channel.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        #region IAppServer Members

        /// <summary>
        /// A communication or timeout failure triggers one reconnect and is then reported. The delta
        /// is not sent again, since the service may already have applied it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, which COM interop hands to the caller
                // as a null variant rather than an empty one.
                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                // InicializaServer can throw its own COMException here, which then replaces this
                // report.
                InicializaServer();

                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (TimeoutException Ex)
            {
                InicializaServer();

                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName + Ex.Message));
            }
        }

        /// <summary>
        /// Normalizes the parameters before the call. A null CommandText becomes "", a DBNull
        /// Params becomes "", and any non-array value is wrapped in a one-element array. For
        /// example, DBNull gives [""], the string "x" gives ["x"], and an object[] is passed
        /// through as is. On a communication failure or timeout it reconnects and sends the same
        /// request once more.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] Parametros;
            if ((Params is object[]) && !(Params is System.DBNull))
            {
                Parametros = (object[])Params;
            }
            else
            {
                Parametros = new object[1];
                Parametros[0] = Params;
            }

            try
            {
                object result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                // After a successful call Params is set to "", so the caller gets "" back rather
                // than the parameter values the service returns through the ref array.
                Params = "";

                return result;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                // The repeated call runs inside the catch block, so if it fails, its exception is
                // not caught by the sibling handlers and reaches the caller without the
                // COMException wrapping.
                InicializaServer();

                object result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";

                return result;
            }
            catch (TimeoutException )
            {
                InicializaServer();

                object result = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";

                return result;
            }

            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName + Ex.Message));
            }
        }

        /// <summary>
        /// A DBNull Data is replaced by the one-element array [""], and any other value is cast
        /// straight to object[]. The cast is outside the try, so a value of another type raises
        /// InvalidCastException instead of COMException. A communication failure reconnects and
        /// repeats the request once, while a timeout is only reported.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Parametros;
            if (!(Data is DBNull))
            {
                Parametros = (object[])Data;
            }
            else
            {
                Parametros = new object[1];
                Parametros[0] = "";
            }

            try
            {
                return service.AS_DataRequest(ProviderName, Parametros);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                // A failure of this second attempt leaves the catch block unwrapped, as in
                // AS_GetRecords.
                return service.AS_DataRequest(ProviderName, Parametros);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName + Ex.Message));
            }
        }

        /// <summary>
        /// Reconnects and repeats once on a communication failure; a timeout is only reported, with
        /// no reconnect.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return service.AS_GetProviderNames();
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return service.AS_GetProviderNames();
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName + Ex.Message));
            }
        }

        /// <summary>
        /// Same failure handling as AS_GetProviderNames, with OwnerData passed by reference on both
        /// attempts.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return service.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return service.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName + Ex.Message));
            }
        }

        /// <summary>
        /// Reconnects and repeats once on a communication failure; a timeout is only reported.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return service.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return service.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName + Ex.Message));
            }
        }

        /// <summary>
        /// Makes no reconnect attempt. Communication failures are reported with their own message,
        /// and timeouts with the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                service.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
               throw new COMException(Ex.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName + Ex.Message));
            }
        }
        #endregion

        #region IAppServerClient Members

        /// <summary>
        /// Stores both arguments for InicializaServer, aborts any existing channel without waiting
        /// for a graceful close, then takes a new channel from ServiceWrapper. No login happens
        /// here; InicializaServer follows this call with ProgramLogin itself.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // The first call finds no channel. Later calls drop the previous channel and its
            // session before replacing it.
            if (service != null)
            {
                ((IClientChannel)service).Abort();
            }
            // Set_Appserver and Dispose cast this Channel to IClientChannel, so a channel that
            // does not implement that interface would make them throw.
            service = new ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
        }

        /// <summary>
        /// Records the input before the cast, so InicializaServer replays the latest value even if
        /// this call then fails. A non-array input raises InvalidCastException, which is reported
        /// as COMException. A communication failure or timeout is not thrown: the method returns 0,
        /// sets the output data to the boxed integer 0 and sets the error text to the exception
        /// message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] Parametros = (object[])p_data_in;
                object[] Salida;
                int result = service.ProgramLogin(Parametros, out Salida, out p_txtError);
                p_data_out = Salida;
                return result;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            }
            catch (TimeoutException Ex)
            {
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            }
            catch (System.Exception Ex)
            {
                throw new COMException(Ex.Message);
            }
        }

        /// <summary>
        /// A DBNull input becomes [""]; any other value is cast to object[] outside the try, so a
        /// wrong type surfaces as InvalidCastException. No reconnect is attempted, and
        /// communication failures and timeouts are reported with the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] ParametrosIN;
            if (pDataIN is System.DBNull)
            {
                ParametrosIN = new object[1];
                ParametrosIN[0] = "";
            }
            else
            {
                ParametrosIN = (object[])pDataIN;
            }

            try
            {
                object[] Salida;
                int result = service.Generic(ParametrosIN, out Salida);

                // The output array is returned as object, so a COM caller receives it as a variant
                // array.
                pDataOUT = Salida;
                return result;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException((Ex.GetType().FullName + Message));
            }
            catch (TimeoutException Ex)
            {
                throw new COMException((Ex.GetType().FullName + Message));
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName + Ex.Message));
            }
        }

        /// <summary>
        /// Reports each failure as COMException without reconnecting. These messages put two spaces
        /// between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return service.BuscarFechaServidor();
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName) + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// Same failure handling as BuscarFechaServidor, with no reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                service.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName) + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array first argument is reported as COMException.
        /// No reconnect is attempted.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] ParametrosIN = (object[])pArrPrograma;

                object[] Salida;
                service.BuscarPathProgramaArreglo(ParametrosIN, pStParams, pStTipUsua, pStCodUsua, out Salida);

                pDataOUT = Salida;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName) + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, there is no reconnect, and each failure is reported as
        /// COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] ParametrosIN = (object[])pDataIN;

                return service.GenerarRMT(ParametrosIN);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName) + "  " + Ex.Message);
            }

        }

        /// <summary>
        /// Same handling as GenerarRMT, except that nothing is returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] ParametrosIN = (object[])pDataIN;
                service.AsignaEmpresa(ParametrosIN);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName) + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// The cast happens inside try, so a bad input shape becomes a COMException. A communication
        /// failure or timeout triggers one reconnect and is then reported. The SQL call is not sent
        /// again, since the service may already have executed it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] ParametrosIN = (object[])pDataIN;
                object[] Salida;

                int result = service.EjecutarSQL(ParametrosIN, out Salida, out pStError);

                pDataOUT = Salida;

                return result;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                // If the reconnect's login returns 1, its COMException replaces this report.
                InicializaServer();

                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Ex)
            {
                InicializaServer();

                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName) + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// Returns 0 instead of throwing on a communication failure or timeout, with the output set
        /// to the boxed integer 0 and the error text set to the exception message. It makes no
        /// reconnect attempt.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] ParametrosIN = (object[])pDataIn;
                object[] Salida;

                int result = service.Procesar(ParametrosIN, out Salida, out pStError);

                pDataOut = Salida;

                return result;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                pDataOut = 0;
                pStError = Ex.Message;
                return 0;
            }
            catch (TimeoutException Ex)
            {
                pDataOut = 0;
                pStError = Ex.Message;
                return 0;
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName) + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnect.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] ParametrosIN = (object[])pDataIn;
                object[] Salida;

                int result = service.Progreso(ParametrosIN, out Salida, out pStError);

                pDataOut = Salida;

                return result;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                // The input is cast again after the reconnect, and a failure of this repeated call
                // leaves the catch block as the raw exception rather than COMException.
                InicializaServer();

                object[] ParametrosIN = (object[])pDataIn;
                object[] Salida;

                int result = service.Progreso(ParametrosIN, out Salida, out pStError);

                pDataOut = Salida;

                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] ParametrosIN = (object[])pDataIn;
                object[] Salida;

                int result = service.Progreso(ParametrosIN, out Salida, out pStError);

                pDataOut = Salida;

                return result;
            }
            catch (System.Exception Ex)
            {
                throw new COMException((Ex.GetType().FullName) + "  " + Ex.Message);
            }
        }

        #endregion

        #region IDisposable Members
        void OnChannelFaulted(object sender, EventArgs e)
        { }

        /// <summary>
        /// A faulted channel must be aborted, because Close on it throws. A Close that fails aborts
        /// the channel too. Channels replaced by earlier reconnects were aborted by Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            // No channel exists if Set_Appserver never ran, and then there is nothing to release.
            if(service != null)
            {
                IClientChannel channel = (IClientChannel)service;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    try
                    {
                        channel.Close();
                    }
                    catch (CommunicationException)
                    {
                        channel.Abort();
                    }
                    catch (TimeoutException)
                    {
                        channel.Abort();
                    }
                }
            }
        }
        #endregion
    }
}
