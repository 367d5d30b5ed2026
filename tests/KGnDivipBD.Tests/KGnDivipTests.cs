using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace KGnDivipBD.Tests
{
    /// <summary>Each test drives KGnDivip as a COM client does, against the stand-in server.</summary>
    public class KGnDivipTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KGnDivip component = new KGnDivip();
        private object output, ownerData = "propietario";
        private string error;

        public KGnDivipTests()
        {
            // Binding port 0 lets the OS pick a free port; the listener is stopped only so that
            // the service host can take that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Program.Open(port);
            component.Set_Appserver("127.0.0.1", port.ToString());
        }

        public void Dispose()
        {
            component.Dispose();
            host.Close();
        }

        private void Login()
        {
            Assert.Equal(0, component.ProgramLogin(new object[] { "ana" }, out output, out error));
        }

        /// <summary>What the stand-in server printed while the call ran.</summary>
        private static string Served(Action call, StringWriter served = null)
        {
            TextWriter console = Console.Out;
            served = served ?? new StringWriter();
            Console.SetOut(served);
            try
            {
                call();
            }
            finally
            {
                Console.SetOut(console);
            }
            return served.ToString();
        }

        /// <summary>Holds up the stand-in server for two seconds before each line it prints.</summary>
        private class SlowServer : StringWriter
        {
            /// <summary>
            /// Answer prints before it replies, so this two-second sleep outlasts the one-second
            /// OperationTimeout and the client times out first.
            /// </summary>
            public override void WriteLine(string value)
            {
                Thread.Sleep(2000);
                base.WriteLine(value);
            }
        }

        private void RestartServer()
        {
            // Reopening on the same port drops the component's session, and the new host starts a
            // session with no login.
            host.Close();
            host = AppServer.Program.Open(port);
        }

        [Fact]
        public void ProgramLoginReturnsTheServerAnswerAndARefusal()
        {
            Login();
            Assert.Equal(new object[] { "ana" }, output);
            Assert.Equal(1, component.ProgramLogin(new object[] { "" }, out output, out error));
            Assert.Equal("Usuario vacio: ingreso rechazado", error);
        }

        [Fact]
        public void GenericSendsDBNullAsOneEmptyText()
        {
            Login();
            // DBNull goes out as one empty element. The answer holds the user "ana", then the
            // still empty company, then that element.
            Assert.Equal(0, component.Generic(DBNull.Value, out output));
            Assert.Equal(new object[] { "ana", "", "" }, output);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerClock()
        {
            Login();
            Assert.InRange(component.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            Login();
            Assert.Contains("ActualizarSalidas PROG01", Served(() => component.ActualizarSalidas("PROG01")));
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsTheServerPaths()
        {
            Login();
            component.BuscarPathProgramaArreglo(new object[] { "PROG01" }, "parametros", "A", "usuario", out output);
            // Answer receives the array as one argument, so it comes back nested.
            Assert.Equal(new object[] { "ana", "", new object[] { "PROG01" }, "parametros", "A", "usuario" }, output);
        }

        [Fact]
        public void GenerarRMTReturnsTheServerCode()
        {
            Login();
            // Starts at 1 so that the check below proves the call assigned 0.
            int code = 1;
            Assert.Contains("GenerarRMT RMT01", Served(() => code = component.GenerarRMT(new object[] { "RMT01" })));
            Assert.Equal(0, code);
        }

        [Fact]
        public void AsignaEmpresaReachesLaterCallsThroughEjecutarSQL()
        {
            Login();
            component.AsignaEmpresa(new object[] { "EMPRESA01" });
            Assert.Equal(0, component.EjecutarSQL(new object[] { "SELECT 1" }, out output, out error));
            Assert.Equal(new object[] { "ana", "EMPRESA01", "SELECT 1" }, output);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProviderCallsReachTheServer()
        {
            Login();
            int records, errors;
            object parameters = 5;
            // Text joins "ana" and the empty company with a space. That gives the trailing space
            // here and the double spaces below.
            Assert.Equal("{ana }", component.AS_GetProviderNames());
            Assert.Equal("{ana  proveedor propietario}", component.AS_GetParams("proveedor", ref ownerData));
            Assert.Equal("{ana  proveedor 10 0 SELECT 2 {5} propietario}",
                component.AS_GetRecords("proveedor", 10, out records, 0, "SELECT 2", ref parameters, ref ownerData));
            Assert.Equal(1, records);
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            // DBNull is sent as one empty element, which prints as {} but still counts as 1. The
            // null CommandText prints as nothing.
            Assert.Equal("{ana  proveedor 10 0  {} propietario}",
                component.AS_GetRecords("proveedor", 10, out records, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, records);
            Assert.Equal("{ana  proveedor {}}", component.AS_DataRequest("proveedor", DBNull.Value));
            Assert.Equal("{ana  proveedor fila 1 propietario}", component.AS_RowRequest("proveedor", "fila", 1, ref ownerData));
            parameters = "parametro";
            component.AS_Execute("proveedor", "UPDATE 3", ref parameters, ref ownerData);
            Assert.Equal("{ana  proveedor UPDATE 3 parametro propietario}", parameters);
            Assert.Equal(DBNull.Value, component.AS_ApplyUpdates("proveedor", "cambios", 0, out errors, ref ownerData));
            Assert.Equal(0, errors);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            component.Dispose();
            COMException e = Assert.Throws<COMException>(() => component.Generic(DBNull.Value, out output));
            Assert.Contains("Disposed", e.Message);
        }

        [Fact]
        public void ServerFaultReachesTheCallerWithItsText()
        {
            COMException e = Assert.Throws<COMException>(() => component.Generic(DBNull.Value, out output));
            Assert.Equal("Generic: la sesion no ha ingresado con ProgramLogin", e.Message);
        }

        [Fact]
        public void DroppedChannelIsRebuiltByRetryingCallsOnly()
        {
            Login();
            RestartServer();
            int records;
            object parameters = 5;
            // The answer still names "ana", so the call rebuilt the channel and replayed the login
            // before retrying.
            Assert.Equal("{ana  proveedor 10 0 SELECT 2 {5} propietario}",
                component.AS_GetRecords("proveedor", 10, out records, 0, "SELECT 2", ref parameters, ref ownerData));
            RestartServer();
            // Generic is not retried, so after this restart it fails with the inactivity text.
            COMException e = Assert.Throws<COMException>(() => component.Generic(DBNull.Value, out output));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
        }

        [Fact]
        public void RefusedReplayedLoginEndsInTheServerText()
        {
            Assert.Equal(1, component.ProgramLogin(new object[] { "" }, out output, out error));
            RestartServer();
            int records;
            object parameters = 5;
            // The replayed login is the refused empty one, so the retry ends in the server's
            // refusal text.
            COMException e = Assert.Throws<COMException>(() => component.AS_GetRecords("proveedor", 10, out records, 0, "SELECT 2", ref parameters, ref ownerData));
            Assert.Equal("Usuario vacio: ingreso rechazado", e.Message);
        }

        [Fact]
        public void TimedOutChangesAreReportedNotSentAgain()
        {
            int errors;
            Action[] changes = { () => component.EjecutarSQL(new object[] { "INSERT 1" }, out output, out error),
                () => component.AS_ApplyUpdates("proveedor", "cambios", 0, out errors, ref ownerData) };
            // Reads KGnDivip's private channel field by its name "com"; this fails if that field
            // is renamed.
            FieldInfo channel = typeof(KGnDivip).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (Action change in changes)
            {
                // Each pass logs in again on the channel that the previous pass's Set_Appserver
                // left.
                Login();
                ((IContextChannel)channel.GetValue(component)).OperationTimeout = TimeSpan.FromSeconds(1);
                COMException e = null;
                Served(() => e = Assert.Throws<COMException>(change), new SlowServer());
                Assert.StartsWith("System.TimeoutException", e.Message);
                Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
                // Sets up a new channel for the next pass after the timeout.
                component.Set_Appserver("127.0.0.1", port.ToString());
            }
        }

        [Fact]
        public void WrongArgumentNamesInvalidCastException()
        {
            Login();
            // Passes a string where the call takes an array, and the cast failure reaches the
            // caller under its exception type name.
            COMException e = Assert.Throws<COMException>(() => component.EjecutarSQL("SELECT 1", out output, out error));
            Assert.StartsWith("System.InvalidCastException", e.Message);
        }
    }
}
