/*
 * Runs AppServerClient against AppServerService hosted in the same process, and checks return
 * values, out and ref values, and the lines the service logs in its static Calls list. For each
 * test, xUnit builds a new instance, and the constructor hosts the service on a free loopback port
 * and points the client at it. DropSession closes and reopens the host, so the session that held
 * the login is lost while the client keeps its channel. The later tests use this to show which
 * calls reconnect and repeat the login, which also resend the call, and which report the loss.
 * Calls is static and shared by every test, so LastCall is only meaningful while no other test
 * writes to it at the same time.
 */
using AppServer;
using AppServerProxy;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace AppServerProxy.Tests
{
    /// <summary>
    /// Drives AppServerClient as a COM caller does, against the stand-in service hosted in this
    /// process on a loopback port.
    /// </summary>
    public class AppServerClientTests : IDisposable
    {
        /// <summary>
        /// This is the text the client puts after the TimeoutException type name when a dropped
        /// session is reported. Some members put it directly after the name and others after two
        /// spaces, as the asserts below show.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        readonly int port;
        ServiceHost host;
        readonly AppServerClient client = new AppServerClient();

        public AppServerClientTests()
        {
            // Binding to port 0 lets the system pick a free port. The listener is stopped so that
            // the service host can take that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The host must use "AppServer", the name that Connect passes to Set_Appserver.
            host = AppServerService.Open(port, "AppServer");
            Connect();
        }

        public void Dispose()
        {
            // Abort tears the host down at once, without waiting for open sessions to end.
            host.Abort();
        }

        static string LastCall
        {
            // Takes the same lock as the service's Log, because service calls write to the list on
            // WCF threads. Last throws if nothing has been logged yet.
            get { lock (AppServerService.Calls) { return AppServerService.Calls.Last(); } }
        }

        int Login(string user)
        {
            object output;
            string error;
            // Returns 0 when the service accepts the user and 1 when it refuses.
            return client.ProgramLogin(new object[] { user }, out output, out error);
        }

        /// <summary>Ends the service's side of the session: the host closes and opens again.</summary>
        void DropSession()
        {
            // The reopened host gives the next session a new service instance, which has no user
            // and no providers.
            host.Close();
            host = AppServerService.Open(port, "AppServer");
        }

        void Connect()
        {
            // Each call to Set_Appserver starts a new session, so any earlier login no longer
            // counts.
            client.Set_Appserver("localhost:" + port, "AppServer");
        }

        /// <summary>Logs in, then the service's side of the session is dropped.</summary>
        void LoggedInThenDropped()
        {
            Login("ana");
            DropSession();
        }

        [Fact]
        public void SetAppserverOpensANewSessionOnEachCall()
        {
            Login("ana");
            // Providers are kept per session, and none has been used yet, so the list is empty.
            Assert.Equal("", client.AS_GetProviderNames());

            Connect();

            // The new session has no login, so the service's fault comes back to the caller as a
            // COMException.
            COMException error = Assert.Throws<COMException>(() => client.AS_GetProviderNames());
            Assert.Contains("a login is required", error.Message);
        }

        [Fact]
        public void ProgramLoginReturnsTheServiceResultOutputAndError()
        {
            object output;
            string error;
            // An empty user is refused: the result is 1, the output is an empty array and the
            // error mentions the refusal.
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out output, out error));
            Assert.Empty((object[])output);
            Assert.Contains("refused", error);

            Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out output, out error));
            Assert.Equal(new object[] { "ana" }, output);
            Assert.Equal("", error);
        }

        [Fact]
        public void ReadsGoThroughTheDataProvider()
        {
            Login("ana");
            object owner = "o";
            object parameters = new object[] { "a", 2 };
            int recsOut;

            // The service logs its arguments joined by "; " and prints arrays joined by ",", so
            // the sent array { "a", 2 } appears as "a,2". RecsOut is that array's length, which is
            // 2.
            Assert.Equal("AS_GetRecords(Clients; 5; 1; SELECT; a,2; o)", client.AS_GetRecords("Clients", 5, out recsOut, 1, "SELECT", ref parameters, ref owner));
            Assert.Equal(2, recsOut);
            // The ref parameters come back to the caller as an empty string, not as the array that
            // was sent.
            Assert.Equal("", parameters);
            Assert.Equal("AS_GetParams(Params; o)", client.AS_GetParams("Params", ref owner));
            Assert.Equal("AS_RowRequest(Rows; r; 3; o)", client.AS_RowRequest("Rows", "r", 3, ref owner));
            Assert.Equal("AS_DataRequest(Data; x,1)", client.AS_DataRequest("Data", new object[] { "x", 1 }));
            // Provider names are listed in the order they were first used in this session, each
            // one once.
            Assert.Equal("Clients,Params,Rows,Data", client.AS_GetProviderNames());
        }

        [Fact]
        public void WritesGoThroughTheDataProvider()
        {
            Login("ana");
            object owner = "o";
            object parameters = "p";
            int errorCount;

            // The service returns null, and the caller receives DBNull.Value.
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Clients", new byte[] { 7, 8 }, 0, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
            Assert.Equal("AS_ApplyUpdates(Clients; 7,8; 0; o)", LastCall);

            client.AS_Execute("Clients", "UPDATE", ref parameters, ref owner);
            Assert.Equal("AS_Execute(Clients; UPDATE; p; o)", LastCall);
        }

        [Fact]
        public void GenericForwardsTheRequest()
        {
            Login("ana");
            object output;
            // Generic returns the length of the input and echoes the input as its output.
            Assert.Equal(2, client.Generic(new object[] { "g", 1 }, out output));
            Assert.Equal(new object[] { "g", 1 }, output);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerDate()
        {
            Login("ana");
            // The service runs in this process, so its clock matches the test's clock to well
            // within a minute.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramCallsReachTheService()
        {
            Login("ana");
            object output;

            client.ActualizarSalidas("PRG01");
            Assert.Equal("ActualizarSalidas(PRG01)", LastCall);

            client.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "s", "U", "ana", out output);
            Assert.Equal(new object[] { "PRG01", "PRG02" }, output);
            Assert.Equal("BuscarPathProgramaArreglo(PRG01,PRG02; s; U; ana)", LastCall);

            // The result is the number of items sent, here 3.
            Assert.Equal(3, client.GenerarRMT(new object[] { "R", 1, 2 }));

            client.AsignaEmpresa(new object[] { "E01" });
            Assert.Equal("AsignaEmpresa(E01)", LastCall);
        }

        [Fact]
        public void EjecutarSQLProcesarAndProgresoReturnTheServiceAnswer()
        {
            Login("ana");
            object output;
            string error;

            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out output, out error));
            Assert.Equal(new object[] { "SELECT 1" }, output);
            Assert.Equal(2, client.Procesar(new object[] { "P", "run" }, out output, out error));
            Assert.Equal(new object[] { "P", "run" }, output);
            Assert.Equal(1, client.Progreso(new object[] { "P" }, out output, out error));
            Assert.Equal(new object[] { "P" }, output);
            Assert.Equal("", error);
        }

        [Fact]
        public void DroppedSessionIsRecoveredByRetryingCalls()
        {
            Login("ana");
            object output;
            string error;
            object owner = "o";
            object parameters = DBNull.Value;
            int count;

            DropSession();
            // The first call on the dropped session fails. The client then logs in again as "ana"
            // and resends the call, which is why ProgramLogin(ana) is the next-to-last log line. A
            // null command text and DBNull.Value params both arrive as blank fields.
            Assert.Equal("AS_GetRecords(P; 1; 0; ; ; o)", client.AS_GetRecords("P", 1, out count, 0, null, ref parameters, ref owner));
            Assert.Equal("ProgramLogin(ana)", AppServerService.Calls[AppServerService.Calls.Count - 2]);

            DropSession();
            Assert.Equal(1, client.Progreso(new object[] { "P" }, out output, out error));
            Assert.Equal("ProgramLogin(ana)", AppServerService.Calls[AppServerService.Calls.Count - 2]);
        }

        [Fact]
        public void RefusedReplayedLoginRaisesTheServiceError()
        {
            Login("ana");
            // The refused empty login replaces "ana" as the login the client remembers, so the
            // repeated login after the drop is refused too.
            Assert.Equal(1, Login(""));
            DropSession();

            object output;
            string error;
            COMException raised = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT 1" }, out output, out error));
            // The service's refusal text becomes the whole message of the exception.
            Assert.Equal("Login refused: no user was given", raised.Message);
        }

        [Fact]
        public void ServiceFaultReachesTheCallerAsCOMException()
        {
            // No login has been made in this session, so the service's fault text comes through
            // unchanged as the message.
            COMException error = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            Assert.Equal("BuscarFechaServidor: a login is required first", error.Message);
        }

        [Fact]
        public void DroppedSessionIsReportedByCallsThatDoNotRetry()
        {
            object output;
            string error;

            LoggedInThenDropped();
            COMException raised = Assert.Throws<COMException>(() => client.AS_GetProviderNames());
            // AS_GetProviderNames does not retry. It reports the loss with the exception type name
            // followed directly by the text.
            Assert.Equal(typeof(TimeoutException).FullName + Inactivity, raised.Message);

            Connect();
            LoggedInThenDropped();
            raised = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            // BuscarFechaServidor also does not retry, but it puts two spaces between the type
            // name and the text.
            Assert.Equal(typeof(TimeoutException).FullName + "  " + Inactivity, raised.Message);

            // Writes reconnect but are not sent again: the service may have applied them already.
            Connect();
            LoggedInThenDropped();
            object owner = "o";
            int count;
            // ProgramLogin(ana) is the last log line, so the client logged in again, but
            // AS_ApplyUpdates was not sent a second time.
            raised = Assert.Throws<COMException>(() => client.AS_ApplyUpdates("P", "d", 0, out count, ref owner));
            Assert.Equal(typeof(TimeoutException).FullName + Inactivity, raised.Message);
            Assert.Equal("ProgramLogin(ana)", LastCall);

            DropSession();
            // Here the session is dropped without Connect. EjecutarSQL again only logs in and
            // reports the loss, using the two-space form.
            raised = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "INSERT" }, out output, out error));
            Assert.Equal(typeof(TimeoutException).FullName + "  " + Inactivity, raised.Message);
            Assert.Equal("ProgramLogin(ana)", LastCall);

            Connect();
            LoggedInThenDropped();
            // Procesar does not throw. It returns 0, sets the output to the integer 0 and puts a
            // message in the error.
            Assert.Equal(0, client.Procesar(new object[] { "P" }, out output, out error));
            Assert.Equal(0, output);
            Assert.NotEmpty(error);

            Connect();
            LoggedInThenDropped();
            // ProgramLogin on a dropped session also returns 0 with output 0 and a non-empty
            // error, instead of throwing.
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out output, out error));
            Assert.Equal(0, output);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ArgumentsAreConvertedForTheContract()
        {
            Login("ana");
            object owner = "o";
            object output;
            int count;

            object parameters = DBNull.Value;
            // DBNull.Value params reach the service as one item that prints blank, so RecsOut is
            // 1.
            client.AS_GetRecords("P", 1, out count, 0, "C", ref parameters, ref owner);
            Assert.Equal("AS_GetRecords(P; 1; 0; C; ; o)", LastCall);
            Assert.Equal(1, count);
            parameters = 42;
            // A single value such as 42 is sent as the only item of the params, and the ref comes
            // back as an empty string.
            client.AS_GetRecords("P", 1, out count, 0, "C", ref parameters, ref owner);
            Assert.Equal("AS_GetRecords(P; 1; 0; C; 42; o)", LastCall);
            Assert.Equal("", parameters);

            // DBNull.Value as Data reaches the service as a value that prints blank.
            Assert.Equal("AS_DataRequest(P; )", client.AS_DataRequest("P", DBNull.Value));
            // DBNull.Value as input arrives as { "" }, so Generic counts 1 and echoes it.
            Assert.Equal(1, client.Generic(DBNull.Value, out output));
            Assert.Equal(new object[] { "" }, output);

            // A string where an array is expected fails in AS_DataRequest with a bare
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("P", "x"));
            string error;
            // EjecutarSQL gives the same failure as a COMException whose message starts with the
            // type name and two spaces.
            COMException raised = Assert.Throws<COMException>(() => client.EjecutarSQL("x", out output, out error));
            Assert.StartsWith(typeof(InvalidCastException).FullName + "  ", raised.Message);
        }

        [Fact]
        public void DisposeReleasesTheConnection()
        {
            Login("ana");
            client.Dispose();

            // After Dispose, calls fail with a COMException whose message starts with the
            // ObjectDisposedException type name.
            COMException raised = Assert.Throws<COMException>(() => client.AS_GetProviderNames());
            Assert.StartsWith(typeof(ObjectDisposedException).FullName, raised.Message);
        }
    }
}
