using System;
using System.IO;
using System.Runtime.InteropServices;
using KNmRoninBD;
using KNmRoninWCF;
using Xunit;

namespace KNmRoninBD.Tests
{
    /// <summary>
    /// Each test goes through KNmRonin as the desktop client uses it, against the stand-in server
    /// hosted in this process on its own 127.0.0.1 port. One class, so the tests run one at a time.
    /// </summary>
    public class KNmRoninTests
    {
        /// <summary>
        /// No host is opened on port 18800, so a connection there is refused; tests put it in
        /// whichever address slot must fail.
        /// </summary>
        private const string Refused = "127.0.0.1:18800";

        private static KNmRonin LoggedIn(string address)
        {
            var ronin = new KNmRonin();
            // With Refused as the second address, the client can only reach the given first
            // address.
            ronin.Set_Appserver(address, Refused);
            object dataOut;
            string error;
            // Asserting here makes a failed login fail the calling test during setup.
            Assert.Equal(0, ronin.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            return ronin;
        }

        private static string Printed(Action action)
        {
            // Console.Out is restored in finally, so an action that throws does not leave later
            // output redirected.
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try { action(); }
            finally { Console.SetOut(console); }
            return printed.ToString();
        }

        [Fact]
        public void CallsWithoutServerFailForTheCaller()
        {
            var ronin = new KNmRonin();
            // No Set_Appserver has been called, so there is no server to call, and the client is
            // expected to raise COMException.
            Assert.Throws<COMException>(() => ronin.BuscarFechaServidor());
            // Both addresses are refused, so the fallback also fails, and any exception from it
            // reaching the caller is accepted.
            Assert.ThrowsAny<Exception>(() => ronin.Set_Appserver(Refused, "127.0.0.1:18802"));
        }

        [Fact]
        public void ProgramLoginReturnsUserOrServerMessage()
        {
            using (RoninService.Open("127.0.0.1:18811"))
            using (var ronin = new KNmRonin())
            {
                ronin.Set_Appserver("127.0.0.1:18811", Refused);
                object dataOut;
                string error;
                Assert.Equal(0, ronin.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, (object[])dataOut);
                Assert.Equal(1, ronin.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                Assert.Equal("Usuario o clave vacíos", error);
            }
        }

        [Fact]
        public void SetAppserverFallsBackToVpnAddress()
        {
            using (RoninService.Open("127.0.0.1:18812"))
            using (var ronin = new KNmRonin())
            {
                // The first address is refused, so a successful login proves the second address
                // was used.
                ronin.Set_Appserver(Refused, "127.0.0.1:18812");
                object dataOut;
                string error;
                Assert.Equal(0, ronin.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            }
        }

        [Fact]
        public void GenericAnswersWithTheCompanyFirst()
        {
            using (RoninService.Open("127.0.0.1:18813"))
            using (var ronin = LoggedIn("127.0.0.1:18813"))
            {
                ronin.AsignaEmpresa(new object[] { "EMP01" });
                object dataOut;
                Assert.Equal(2, ronin.Generic(new object[] { "a", 7 }, out dataOut));
                Assert.Equal(new object[] { "EMP01", "a", 7 }, (object[])dataOut);
                // DBNull.Value is expected to reach the server as one empty string, so the count
                // is 1 and the output is EMP01 followed by an empty string.
                Assert.Equal(1, ronin.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "EMP01", "" }, (object[])dataOut);
            }
        }

        [Fact]
        public void BuscarFechaServidorReturnsServerDate()
        {
            using (RoninService.Open("127.0.0.1:18814"))
            using (var ronin = LoggedIn("127.0.0.1:18814"))
            {
                // Server and test share the machine clock; the window of one minute either side
                // covers call latency.
                Assert.InRange(ronin.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidasSendsProgramCode()
        {
            using (RoninService.Open("127.0.0.1:18815"))
            using (var ronin = LoggedIn("127.0.0.1:18815"))
            {
                Assert.Contains("ActualizarSalidas NM001", Printed(() => ronin.ActualizarSalidas("NM001")));
            }
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsOnePathPerProgram()
        {
            using (RoninService.Open("127.0.0.1:18816"))
            using (var ronin = LoggedIn("127.0.0.1:18816"))
            {
                object dataOut;
                ronin.BuscarPathProgramaArreglo(new object[] { "nomina", "rep" }, "/a", "A", "ana", out dataOut);
                // Each entry is the program name, ".exe " and pStParams: nomina becomes
                // "nomina.exe /a".
                Assert.Equal(new object[] { "nomina.exe /a", "rep.exe /a" }, (object[])dataOut);
            }
        }

        [Fact]
        public void GenerarRMTReturnsServerResult()
        {
            using (RoninService.Open("127.0.0.1:18817"))
            using (var ronin = LoggedIn("127.0.0.1:18817"))
            {
                Assert.Equal(3, ronin.GenerarRMT(new object[] { "2026", 12, "x" }));
            }
        }

        [Fact]
        public void EjecutarSQLReturnsRowsOrError()
        {
            using (RoninService.Open("127.0.0.1:18818"))
            using (var ronin = LoggedIn("127.0.0.1:18818"))
            {
                object dataOut;
                string error;
                Assert.Equal(0, ronin.EjecutarSQL(new object[] { "SELECT 1", 5 }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1", 5 }, (object[])dataOut);
                Assert.Equal(1, ronin.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("Sentencia vacía", error);
            }
        }

        [Fact]
        public void AsGetRecordsSendsParamsAsArrayAndClearsThem()
        {
            using (RoninService.Open("127.0.0.1:18819"))
            using (var ronin = LoggedIn("127.0.0.1:18819"))
            {
                int recs;
                object owner = null, param = 42;
                Assert.Equal("dsp||42", ronin.AS_GetRecords("dsp", -1, out recs, 0, null, ref param, ref owner));
                Assert.Equal(1, recs);
                Assert.Equal("", param);
                param = new object[] { "a", 2 };
                // An array goes through as it is: its items join as "a,2", and the count is 2.
                Assert.Equal("dsp|SELECT|a,2", ronin.AS_GetRecords("dsp", -1, out recs, 0, "SELECT", ref param, ref owner));
                Assert.Equal(2, recs);
                param = DBNull.Value;
                // DBNull is expected to become one empty item, so nothing follows the last bar and
                // the count is 1.
                Assert.Equal("dsp|SELECT|", ronin.AS_GetRecords("dsp", -1, out recs, 0, "SELECT", ref param, ref owner));
                Assert.Equal(1, recs);
            }
        }

        [Fact]
        public void AsApplyUpdatesMapsNullToDBNull()
        {
            using (RoninService.Open("127.0.0.1:18820"))
            using (var ronin = LoggedIn("127.0.0.1:18820"))
            {
                int errors;
                object owner = null;
                Assert.Same(DBNull.Value, ronin.AS_ApplyUpdates("dsp", new byte[] { 1 }, 0, out errors, ref owner));
                Assert.Equal(0, errors);
                Assert.Equal("Delta vacío", ronin.AS_ApplyUpdates("dsp", null, 0, out errors, ref owner));
                Assert.Equal(1, errors);
            }
        }

        [Fact]
        public void ProviderCallsReachTheServer()
        {
            using (RoninService.Open("127.0.0.1:18821"))
            using (var ronin = LoggedIn("127.0.0.1:18821"))
            {
                object owner = null, param = "activo";
                ronin.AS_Execute("dsp", "UPDATE", ref param, ref owner);
                Assert.Equal("UPDATE", param);
                Assert.Equal("activo", ronin.AS_GetParams("dsp", ref owner));
                Assert.Equal("dsp", ronin.AS_GetProviderNames());
                Assert.Equal("fila", ronin.AS_RowRequest("dsp", "fila", 1, ref owner));
                // DBNull is expected to arrive as an empty array, which joins to an empty string.
                Assert.Equal("", ronin.AS_DataRequest("dsp", DBNull.Value));
                Assert.Equal("a,1", ronin.AS_DataRequest("dsp", new object[] { "a", 1 }));
            }
        }

        [Fact]
        public void CallBeforeProgramLoginCarriesServerFault()
        {
            using (RoninService.Open("127.0.0.1:18822"))
            using (var ronin = new KNmRonin())
            {
                ronin.Set_Appserver("127.0.0.1:18822", Refused);
                Assert.Equal("Sesión sin ProgramLogin", Assert.Throws<COMException>(() => ronin.GenerarRMT(new object[0])).Message);
            }
        }

        [Fact]
        public void LostConnectionReconnectsAndReplaysLogin()
        {
            const string address = "127.0.0.1:18823";
            // The host is not in a using block because it is closed midway, dropping the sessions
            // of all four logged-in clients.
            var host = RoninService.Open(address);
            KNmRonin records = LoggedIn(address), updates = LoggedIn(address), sql = LoggedIn(address), generic = LoggedIn(address);
            host.Close();
            // The new host on the same port has fresh sessions with no user, so a call only
            // succeeds if the client reconnects and logs in again.
            using (RoninService.Open(address))
            {
                int count;
                object owner = null, param = 1, dataOut;
                string error, printed = Printed(() =>
                    Assert.Equal("dsp|SELECT|1", records.AS_GetRecords("dsp", -1, out count, 0, "SELECT", ref param, ref owner)));
                // "ProgramLogin" in the captured output shows that the login was replayed before
                // AS_GetRecords returned its normal result.
                Assert.Contains("ProgramLogin", printed);
                // Under Mono the lost reply is a TimeoutException: what may already have run is not sent again.
                const string inactive = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
                // updates, sql and generic are separate clients, so each meets the lost session on
                // its own first call, and each is expected to fail with the inactivity message.
                Assert.EndsWith(inactive, Assert.Throws<COMException>(() =>
                    updates.AS_ApplyUpdates("dsp", new byte[] { 1 }, 0, out count, ref owner)).Message);
                Assert.EndsWith(inactive, Assert.Throws<COMException>(() =>
                    sql.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
                Assert.EndsWith(inactive, Assert.Throws<COMException>(() => generic.Generic(new object[0], out dataOut)).Message);
                records.Dispose();
                updates.Dispose();
                sql.Dispose();
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            using (RoninService.Open("127.0.0.1:18824"))
            {
                KNmRonin ronin = LoggedIn("127.0.0.1:18824");
                ronin.Dispose();
                // After Dispose, a further call is expected to fail with COMException rather than
                // reopen the connection.
                Assert.Throws<COMException>(() => ronin.BuscarFechaServidor());
            }
        }
    }
}
