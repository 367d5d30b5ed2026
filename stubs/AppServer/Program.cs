// Stand-in for the application server that implements IKGnDivipWCF: it keeps a session's login
// and company and answers each call from what it received. It is no real application server.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KGnDivipBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnDivipService : IKGnDivipWCF
    {
        /// <summary>
        /// After the call, the component hands back parameters as empty text.
        /// </summary>
        private object user;
        /// <summary>
        /// Console.Out is process-wide, so swapping it also captures the lines the in-process
        /// server prints. The finally block restores the console even when the call throws. A
        /// caller may pass its own writer, such as SlowServer.
        /// </summary>
        private object company = "";

        /// <summary>
        /// Prints the call, refuses it in a session that has not logged in, and returns the
        /// session's user and company followed by what the call received.
        /// </summary>
        private object[] Answer(string operation, params object[] received)
        {
            // AS_Execute returns its answer only through the ref Params.
            Console.WriteLine(operation + " " + string.Join(" ", received.Select(Text)));
            if (user == null) throw new FaultException(operation + ": la sesion no ha ingresado con ProgramLogin");
            return new[] { user, company }.Concat(received).ToArray();
        }

        /// <summary>
        /// Writes a value as text, arrays in braces, for the printed lines and for the answers of
        /// operations that declare object: Mono's serializer sends no object[] there.
        /// </summary>
        private static string Text(object value)
        {
            object[] values = value as object[];
            return values == null ? Convert.ToString(value) : "{" + string.Join(" ", values.Select(Text)) + "}";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Text(pDataIN));
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario vacio: ingreso rechazado";
                return 1;
            }
            user = pDataIN[0];
            pDataOUT = new[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Answer("Generic", pDataIN);
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Answer("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Answer("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Answer("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Answer("GenerarRMT", pDataIN);
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Answer("AsignaEmpresa", pDataIN);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = Answer("EjecutarSQL", pDataIN);
            pStError = "";
            return 0;
        }

        public object AS_GetProviderNames()
        {
            return Text(Answer("AS_GetProviderNames"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Text(Answer("AS_GetParams", ProviderName, OwnerData));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Text(Answer("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Text(Answer("AS_DataRequest", ProviderName, Data));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Text(Answer("AS_RowRequest", ProviderName, Row, RequestType, OwnerData));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Text(Answer("AS_Execute", ProviderName, CommandText, Params, OwnerData));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Answer("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }
    }

    public static class Program
    {
        /// <summary>Opens the service on 127.0.0.1 at the address that ServiceWrapper builds.</summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KGnDivipService));
            host.AddServiceEndpoint(typeof(IKGnDivipWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + port + "/" + typeof(IKGnDivipWCF).Name);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("KGnDivip stand-in server on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
