/*
 * Exposes to COM callers a class that forwards each call of IKGnDivip and Midas.IAppServer to the
 * WCF contract IKGnDivipWCF through the channel held in com. Set_Appserver must run first: it
 * saves host and port and builds the channel, and until then com is null. ProgramLogin keeps its
 * input in g_data_in, so InicializaServer can later repeat Set_Appserver and ProgramLogin with the
 * same values to rebuild the channel and the session. On a CommunicationException some methods
 * call InicializaServer and repeat the call once, while others only report it. Most other failures
 * leave as a COMException whose text is either the fault message or the exception type name joined
 * to a message.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KGnDivipBD
{
    /// <summary>
    /// COM interface with a fixed GUID. All its members except Set_Appserver match an operation of
    /// IKGnDivipWCF, with object standing where the contract takes object[].
    /// </summary>
    [ComVisible(true)]
    [Guid("FB541582-1FC4-4C72-A529-62C0A7C043CE")]
    public interface IKGnDivip
    {
        /// <summary>
        /// Must be called before any other member, because it is the only place that assigns the
        /// channel.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        //******* agregadas al documento original ********
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        //******* agregadas al documento original ********
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// The AutoDual class interface makes the public methods reachable both early and late bound
    /// under the ProgId shown.
    /// </summary>
    [ComVisible(true)]
    [Guid("00FAFEBF-8AC0-4708-A4DA-CA932FEC988F")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KGnDivipBD.KGnDivip")]
    public class KGnDivip : IKGnDivip, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text appended after the exception type name for timeouts and, in several methods, for
        /// lost connections. For example, a timeout in Generic yields "System.TimeoutException"
        /// followed directly by this text.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Proxy to the remote service. It is null until Set_Appserver runs and is replaced each
        /// time InicializaServer reconnects.
        /// </summary>
        private ServiceReference.IKGnDivipWCF com;
        public KGnDivip()
        {
            
        }

        // guarda los valores utilizados en la instancia del componente COM para poder inicializal el servidor despues de una cacida

        private object g_data_in;
        /// <summary>
        /// Output of the last login. It is kept only so ProgramLogin has out targets when
        /// InicializaServer calls it again.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of the last login, which InicializaServer puts into the COMException when a
        /// repeated login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Host and port from Set_Appserver, reused by InicializaServer to build a new channel.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Builds a new channel and logs in again with the saved g_host, g_port and g_data_in; the
        /// callers then repeat their failed call on the new com. ProgramLogin turns communication
        /// and timeout failures into a return of 0, so a reconnect that cannot reach the server
        /// does not throw here. Only a result of 1 stops the retry.
        /// </summary>
        private void InicializaServer()
        {

            // restablece los datos del host
            Set_Appserver(g_host, g_port);
            
            // ingresa el programa
            int i = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);

            // ERROR DE ENTRADA AL SISTEMA
            if (i == 1)
            {
                // Login code 1 is the only result treated as a refusal; every other code lets the
                // caller go on to repeat its call.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        #region Interface_Sobredicha

        #region IKGnDivip Members

        /// <summary>
        /// Stores the endpoint before connecting so InicializaServer can repeat this step. Every
        /// call assigns a new channel to com.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {

            // guarda los valores en variables por si la 
            // conecion se cae volver a tratar de conectar
            g_host = valueA;
            g_port = valueB;

            // realiza la conexion dinamica
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKGnDivipWCF>(valueA, valueB).Channel;

        }

        // para estar atento si el canal falla
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        //******* agregadas al documento original ********

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // Catch order matters: FaultException derives from CommunicationException, so it must
            // be caught first. Otherwise a fault returned by the service would be taken as a lost
            // connection and the delta sent again.
            try
            {
                object rt = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop passes to the caller as a
                // null variant rather than an empty one.
                if (rt == null) return DBNull.Value;
                else return rt;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                //Intenta nuevamente restableciendo los datos de conexion
                // inicializa el objeto com y vuelve a llamar la funcion no funcional
                InicializaServer();

                //se realiza la llamada original
                object rt = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // The single retry runs inside the catch block, so if it throws, that exception
                // leaves the method as it is and is not caught by the handlers below.
                if (rt == null) return DBNull.Value;
                else return rt;
            }
            catch (TimeoutException te)
            {
                // The server may have applied the delta before the timeout, so it is not sent
                // again: the caller sees the type name followed by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // The type name is joined to the message with no separator, e.g.
                // "System.InvalidOperationException" followed at once by its text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Puts the COM arguments into the shape the contract accepts: a null CommandText becomes
        /// an empty string and Params becomes an object[].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            // A DBNull is first replaced by an empty string, so it is then wrapped like any
            // scalar. Params = DBNull gives fb = { "" }, Params = 5 gives fb = { 5 }, and an
            // object[] is passed on as it is.
            object[] fb;
            if (Params is object[] && !(Params is DBNull))
                fb = (object[])Params;
            else
            {
                fb = new object[1];
                fb[0] = Params;
            }

            try
            {
                object rt = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref fb, ref OwnerData);
                // Whatever the service writes back into fb is not handed back: after a successful
                // call the caller always finds an empty string in Params.
                Params = "";
                return rt;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // vuelve a inicializar el objeto COM la cual ya estaba mal y se reintenta realizar la llamada
                InicializaServer();
                object rt = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref fb, ref OwnerData);
                Params = "";
                return rt;
            }
            catch (TimeoutException)
            {
                // Unlike the other methods, a timeout here also reconnects and repeats the call
                // once.
                InicializaServer();
                object rt = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref fb, ref OwnerData);
                Params = "";
                return rt;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Data must be DBNull or an object[]. Any other value fails the cast before the try block,
        /// so that InvalidCastException reaches the caller without being turned into a
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] fb;
            if (!(Data is DBNull))
                fb = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                fb = new object[1];
                fb[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, fb);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect-and-repeat as in AS_ApplyUpdates; a second failure
                // propagates out of the catch block.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, fb);
            }
            catch (TimeoutException te )
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Plain pass-through that reconnects on a lost connection, while a timeout is only
        /// reported and not repeated.
        /// </summary>
        public object AS_GetProviderNames()
        {
            
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te )
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te )
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Row goes to the service as given, without the DBNull or array handling done in
        /// AS_DataRequest and AS_GetRecords.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te )
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// The only Midas.IAppServer method here that does not reconnect. A lost connection is
        /// reported with its bare message, without the type name.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException te )
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Logs into the service and returns its code; InicializaServer treats 1 as a refusal. The
        /// input is saved before anything else, so even a login that then fails is what a later
        /// reconnection will replay.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            
            try
            {
                // copia los datos de entrada para poder en un evento de indisponibilidad
                // de servidor recuperar la instancia
                g_data_in = p_data_in;

                // p_data_in must be an object[] or null. Any other value throws
                // InvalidCastException, which the last handler turns into a COMException carrying
                // only its message.
                object[] fb = (object[])p_data_in;

                // realiza la comunicacion
                object[] arrayObjOut;
                int resultado = com.ProgramLogin(fb, out arrayObjOut, out p_txtError);

                // copia los datos en var de salida
                p_data_out = arrayObjOut;

                // retorna
                return resultado;

            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // Communication and timeout failures do not throw: the caller gets 0, the number 0
                // in p_data_out and the exception message in p_txtError. A return of 0 alone
                // therefore does not show that the login reached the server.
                p_data_out = 0;
                p_txtError = ce.Message;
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
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        #endregion
        //***********************************************
        #region IKGnDivip Members

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes { "" }. Any other non-array fails the cast before the try block and
            // is not converted to a COMException.
            object[] fb;
            if (pDataIN is DBNull)
            {
                fb = new object[1];
                fb[0] = "";
            }
            else fb = (object[])pDataIN;
            try
            {
                //Todo en 1 sola instrucion objeto:2 valores+return
                object[] rt;
                // The service's code is returned unchanged, and rt is handed back through
                // pDataOUT.
                int codError = com.Generic(fb, out rt);
                pDataOUT = rt;
                return codError;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
              // There is no reconnect here: a lost connection gives the type name followed
              // directly by Message, the same text a timeout gives.
              throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                //Message se encuentra en el nivel de clase
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        /// <summary>
        /// From here on, the exception text puts two spaces between the type name and the message.
        /// BuscarFechaServidor through AsignaEmpresa report a lost connection without reconnecting.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
               throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
		 throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pStCodProg goes to the service unchanged, with no check for null or empty.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
              throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
		throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma is inside the try, so a non-array becomes a COMException
        /// starting with System.InvalidCastException. The three strings are passed through
        /// unchanged.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] fb = (object[])pArrPrograma;
                //uso de salida externa
                object[] rt;

                //Todo en 1 sola instrucion objeto:2 valores+return
                com.BuscarPathProgramaArreglo(fb,  pStParams,  pStTipUsua,  pStCodUsua, out rt);
                pDataOUT = rt;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                 throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            } 
            catch (TimeoutException te)
            {
                //Message se encuentra en el nivel de clase
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result without looking at it. The cast of pDataIN works as
        /// in BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] fb = (object[])pDataIN;
                //uso de salida externa
                //sin parametros de salida
                return com.GenerarRMT(fb);

            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
               throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            } 
            catch (TimeoutException te)
            {
                //Message se encuentra en el nivel de clase
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns nothing, so ending without a COMException is the only sign that the service
        /// accepted the data.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] fb = (object[])pDataIN;
                //uso de salida externa
                com.AsignaEmpresa(fb);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
               throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
		throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Runs the request and returns the service's code, with the result rows in pDataOUT and
        /// the error text in pStError. After Generic, it is the only method that reconnects, and
        /// only for a lost connection.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] fb = (object[])pDataIN;
                //uso de salida externa
                object[] rt;
                int codError = com.EjecutarSQL(fb, out rt, out pStError);
                pDataOUT = rt;
                return codError;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                //intenta operar el canal 
                InicializaServer();

                // intenta reestalblecer la operacion
                object[] fb = (object[])pDataIN;
                object[] rt;
                // pDataIN is cast again because the fb from the try block is out of scope here. A
                // second failure propagates out of the catch block unconverted.
                int codError = com.EjecutarSQL(fb, out rt, out pStError);
                pDataOUT = rt;
                return codError;
            }
            catch (TimeoutException te)
            {
                // The server may have run the statement before the timeout, so it is not run again.
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Ends the channel if Set_Appserver ever created one.
        /// </summary>
        public void Dispose()
        {
            //si el objeto com no es nulo se verifica si no ha sido cerrado antes de cerrarlo
            if (com != null)
            {
                // A faulted channel is aborted because Close on a faulted channel throws. In any
                // other state, Close shuts it down normally.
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
        #endregion

    }
}
