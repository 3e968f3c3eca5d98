using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KBpRfaccBD.Tests
{
    /// <summary>
    /// The stand-in application server from stubs/AppServer, opened in the test process.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Connect passes this port to Set_Appserver, and the fixture's host listens on it, so the
        /// two must agree.
        /// </summary>
        public const int Port = 8741;
        /// <summary>
        /// This field initializer opens the host when xUnit builds the fixture, so the service is
        /// already listening before the first test of the class runs.
        /// </summary>
        ServiceHost host = AppServer.AppServer.Open(Port);

        /// <summary>
        /// Drops every open connection, as a server that went away and came back does.
        /// </summary>
        public void Restart()
        {
            // Closing the host ends every per-session server instance, and with it the logged-in
            // user each one held. A new host on the same port takes new connections, and each of
            // these starts with no login.
            host.Close();
            host = AppServer.AppServer.Open(Port);
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    // One class, so the tests that share the server run one at a time. Every client sends a call
    // right after Set_Appserver: Mono's service serves connections in the order they came.
    public class KBpRfaccTests : IClassFixture<ServerFixture>
    {
        const string Relogin = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        const string LoginNeeded = "Debe ingresar (ProgramLogin) antes de usar la sesion";
        readonly ServerFixture server;

        public KBpRfaccTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Gives a client with no login, so any call but ProgramLogin faults with LoginNeeded.
        /// </summary>
        static KBpRfacc Connect()
        {
            KBpRfacc client = new KBpRfacc();
            client.Set_Appserver("localhost", ServerFixture.Port.ToString());
            return client;
        }

        static KBpRfacc LoggedIn()
        {
            KBpRfacc client = Connect();
            object dataOut;
            string error;
            client.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
            return client;
        }

        [Fact]
        public void ProgramLogin_ReturnsZeroWithOutput_OrOneWithErrorForEmptyUser()
        {
            using (KBpRfacc client = Connect())
            {
                object dataOut;
                string error;
                Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
                Assert.Equal("Usuario no valido", error);
                Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
                Assert.Equal(new object[] { "Bienvenido ana", 1 }, (object[])dataOut);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void Generic_SendsDataAndBringsItBack_DBNullAsOneEmptyString()
        {
            using (KBpRfacc client = LoggedIn())
            {
                object dataOut;
                Assert.Equal(2, client.Generic(new object[] { "a", 7 }, out dataOut));
                Assert.Equal(new object[] { "a", 7 }, (object[])dataOut);
                Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, (object[])dataOut);
            }
        }

        [Fact]
        public void BuscarFechaServidor_GivesServerDate()
        {
            using (KBpRfacc client = LoggedIn())
            {
                // The server runs in the test process, so its DateTime.Now must fall within a
                // minute of the local clock.
                Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_GivesServerPath()
        {
            using (KBpRfacc client = LoggedIn())
            {
                object dataOut;
                client.BuscarPathProgramaArreglo(new object[] { "NOM", "P1" }, "x=1", "U", "ana", out dataOut);
                Assert.Equal(new object[] { "U/ana/NOM/P1?x=1" }, (object[])dataOut);
            }
        }

        [Fact]
        public void GenerarRMT_GivesServerResult()
        {
            using (KBpRfacc client = LoggedIn())
            {
                Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void EjecutarSQL_GivesServerResult()
        {
            using (KBpRfacc client = LoggedIn())
            {
                object dataOut;
                string error;
                Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void VoidCalls_ReachServer_FaultBecomesComExceptionWithOnlyServiceMessage()
        {
            using (KBpRfacc client = Connect())
            {
                object parameters = "p", ownerData = null;
                // Before login, each of these void calls faults, and the message must equal the
                // fault text with nothing added to it.
                Assert.Equal(LoginNeeded, Assert.Throws<COMException>(() => client.ActualizarSalidas("NOM")).Message);
                Assert.Equal(LoginNeeded, Assert.Throws<COMException>(() => client.AsignaEmpresa(new object[] { 1 })).Message);
                Assert.Equal(LoginNeeded, Assert.Throws<COMException>(() => client.AS_Execute("prov", "SQL", ref parameters, ref ownerData)).Message);
                object dataOut;
                string error;
                client.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
                // After the login, the same three calls are expected to complete without an
                // exception.
                client.ActualizarSalidas("NOM");
                client.AsignaEmpresa(new object[] { 1 });
                client.AS_Execute("prov", "SQL", ref parameters, ref ownerData);
            }
        }

        [Fact]
        public void AS_GetRecords_WrapsParamsAndClearsThem()
        {
            using (KBpRfacc client = LoggedIn())
            {
                int recsOut;
                object parameters = DBNull.Value, ownerData = null;
                // DBNull params are sent as { "" }, so RecsOut is 1 and the join is empty, and the
                // null CommandText concatenates as empty, giving "prov" + "|" + "" + "|" + "" =
                // "prov||". Afterwards the ref argument holds an empty string.
                Assert.Equal("prov||", client.AS_GetRecords("prov", -1, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal(1, recsOut);
                Assert.Equal("", parameters);
                parameters = "x";
                // A single string is expected to be sent as a one-element array, which gives "x"
                // after the join.
                Assert.Equal("prov|SQL|x", client.AS_GetRecords("prov", -1, out recsOut, 0, "SQL", ref parameters, ref ownerData));
                parameters = new object[] { "x", 2 };
                // An array passes as it is: { "x", 2 } joins to "x,2", and RecsOut equals its
                // length, 2.
                Assert.Equal("prov|SQL|x,2", client.AS_GetRecords("prov", -1, out recsOut, 0, "SQL", ref parameters, ref ownerData));
                Assert.Equal(2, recsOut);
                Assert.Equal("", parameters);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_NullResultComesBackAsDBNull()
        {
            using (KBpRfacc client = LoggedIn())
            {
                int errorCount;
                object ownerData = null;
                Assert.Same(DBNull.Value, client.AS_ApplyUpdates("prov", "delta", 0, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
            }
        }

        [Fact]
        public void AS_DataRequest_SendsDBNullAsOneEmptyString()
        {
            using (KBpRfacc client = LoggedIn())
            {
                Assert.Equal("prov|a,b", client.AS_DataRequest("prov", new object[] { "a", "b" }));
                // DBNull data becomes { "" }, whose join is empty, giving "prov|".
                Assert.Equal("prov|", client.AS_DataRequest("prov", DBNull.Value));
            }
        }

        [Fact]
        public void AS_Requests_GiveServerAnswers()
        {
            using (KBpRfacc client = LoggedIn())
            {
                object ownerData = "owner";
                Assert.Equal("Proveedores de ana", client.AS_GetProviderNames());
                Assert.Equal("prov|owner", client.AS_GetParams("prov", ref ownerData));
                Assert.Equal("prov|row|2", client.AS_RowRequest("prov", "row", 2, ref ownerData));
            }
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KBpRfacc client = LoggedIn();
            client.Dispose();
            // After Dispose, a call is expected to fail with COMException rather than open a new
            // channel.
            Assert.Throws<COMException>(() => client.GenerarRMT(new object[] { 1 }));
        }

        [Fact]
        public void RetriedCalls_RebuildChannelAndLogInAgain_AfterServerRestart()
        {
            using (KBpRfacc client = LoggedIn())
            {
                object dataOut, parameters = "x", ownerData = null;
                string error;
                int count;
                // Reads the client's private field com by reflection, to keep the channel used
                // before the restarts so its state can be checked at the end.
                IClientChannel old = (IClientChannel)typeof(KBpRfacc).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
                server.Restart();
                // Each of these three operations follows its own Restart. With the old session
                // gone, the client is expected to retry by building a new channel, logging in
                // again as the saved user, and then succeeding.
                Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                server.Restart();
                Assert.Equal("prov|SQL|x", client.AS_GetRecords("prov", -1, out count, 0, "SQL", ref parameters, ref ownerData));
                server.Restart();
                Assert.Same(DBNull.Value, client.AS_ApplyUpdates("prov", "delta", 0, out count, ref ownerData));
                // After three rebuilds, the first channel must have been closed, not left open.
                Assert.Equal(CommunicationState.Closed, old.State);
            }
        }

        [Fact]
        public void RetriedCall_FailsWithServiceText_WhenLoginAgainGetsOne()
        {
            using (KBpRfacc client = Connect())
            {
                object dataOut;
                string error;
                // This login fails with an empty name. After the restart, the retry's new login is
                // expected to use that same name, get "Usuario no valido", and throw it as the
                // message alone.
                client.ProgramLogin(new object[] { "" }, out dataOut, out error);
                server.Restart();
                COMException ex = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal("Usuario no valido", ex.Message);
            }
        }

        [Fact]
        public void DroppedConnection_NotRetried_AndDisposeDoesNotThrow()
        {
            KBpRfacc generic = LoggedIn();
            KBpRfacc login = LoggedIn();
            server.Restart();
            object dataOut;
            string error;
            // Generic is not retried after the drop. It fails with a message that ends with
            // Relogin.
            Assert.EndsWith(Relogin, Assert.Throws<COMException>(() => generic.Generic(new object[] { 1 }, out dataOut)).Message);
            // ProgramLogin on the dropped connection is expected to return 0 with 0 as its output
            // and a non-empty error, not to throw.
            Assert.Equal(0, login.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
            // Dispose of clients whose connections dropped must not throw.
            generic.Dispose();
            login.Dispose();
        }
    }
}
