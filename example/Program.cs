/*
 * Drives a KNmRonin client from the command line in one scripted pass. args[0] and args[1] go to
 * Set_Appserver, and args[2] and args[3] are the login user and password. After a successful
 * login, each remaining call is made once with fixed sample input, and its result is printed. A
 * failed login prints the error text and exits with 1; otherwise the client is disposed and the
 * exit code is 0.
 */
using System;
using KNmRoninBD;

namespace Example
{
    /// <summary>
    /// Does the desktop client's part: Example.exe internal-address vpn-address user password.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var ronin = new KNmRonin();
            ronin.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // A return of 1 means the login failed: error then holds the message, which is
            // printed, and 1 becomes the exit code. Any other value is treated as success.
            if (ronin.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + Join(dataOut));

            ronin.AsignaEmpresa(new object[] { "EMP01" });
            int count = ronin.Generic(new object[] { "consulta", 7 }, out dataOut);
            Console.WriteLine("AsignaEmpresa, Generic: " + count + " " + Join(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + ronin.BuscarFechaServidor());
            ronin.ActualizarSalidas("NM001");
            Console.WriteLine("ActualizarSalidas: NM001");
            // args[2], the login user, is passed again as the user code.
            ronin.BuscarPathProgramaArreglo(new object[] { "nomina", "reportes" }, "/auto", "A", args[2], out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Join(dataOut));
            Console.WriteLine("GenerarRMT: " + ronin.GenerarRMT(new object[] { "2026", 12 }));
            count = ronin.EjecutarSQL(new object[] { "SELECT nombre FROM empleados" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + count + " " + Join(dataOut));

            object param = "activo", owner = null;
            ronin.AS_Execute("dspEmpleados", "UPDATE empleados", ref param, ref owner);
            Console.WriteLine("AS_Execute: " + param);
            Console.WriteLine("AS_GetParams: " + ronin.AS_GetParams("dspEmpleados", ref owner));
            Console.WriteLine("AS_GetProviderNames: " + ronin.AS_GetProviderNames());
            int recs;
            param = 42;
            object records = ronin.AS_GetRecords("dspEmpleados", -1, out recs, 0, "SELECT *", ref param, ref owner);
            // param is printed after the call, so this shows what AS_GetRecords wrote back through
            // the ref argument, not the 42 that was sent.
            Console.WriteLine("AS_GetRecords: " + records + " (" + recs + " params; Params now \"" + param + "\")");
            int errors;
            object result = ronin.AS_ApplyUpdates("dspEmpleados", new byte[] { 1, 2, 3 }, 0, out errors, ref owner);
            // DBNull prints as an empty string, so it is named explicitly to keep a DBNull result
            // visible.
            Console.WriteLine("AS_ApplyUpdates: " + (result is DBNull ? "DBNull" : result) + ", " + errors + " errors");
            Console.WriteLine("AS_RowRequest: " + ronin.AS_RowRequest("dspEmpleados", "fila 1", 1, ref owner));
            Console.WriteLine("AS_DataRequest: " + ronin.AS_DataRequest("dspEmpleados", new object[] { "a", 1 }));
            ronin.Dispose();
            return 0;
        }

        private static string Join(object data)
        {
            // data must be an object[]; any other runtime type makes the cast throw
            // InvalidCastException.
            return string.Join(",", (object[])data);
        }
    }
}
