// Stand-in for the application server, not the real server: it hosts IRoninWcfService so that
// KNmRonin can run here. It keeps only the session's login, its company and the parameters each
// provider was given; every answer is made from the call's own input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmRoninBD.ServiceReference;

namespace KNmRoninWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class RoninService : IRoninWcfService
    {
        private string user;
        private object company;
        private readonly Dictionary<string, object> providerParams = new Dictionary<string, object>();

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: KNmRoninWCF.exe host:port");
                return 1;
            }
            Open(args[0]);
            Console.WriteLine("listening on net.tcp://" + args[0] + "/KNmRoninWCF");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>Opens a host of this service on net.tcp://{address}/KNmRoninWCF.</summary>
        public static ServiceHost Open(string address)
        {
            var host = new ServiceHost(typeof(RoninService));
            host.AddServiceEndpoint(typeof(IRoninWcfService), new NetTcpBinding(SecurityMode.None),
                                    "net.tcp://" + address + "/KNmRoninWCF");
            host.Open();
            return host;
        }

        private void Call(string name)
        {
            Console.WriteLine(name);
            if (user == null) { throw new FaultException("Sesión sin ProgramLogin"); }
        }

        private static bool Empty(object[] data, int index)
        {
            return data == null || data.Length <= index || string.IsNullOrEmpty(Convert.ToString(data[index]));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            if (Empty(pDataIN, 0) || Empty(pDataIN, 1))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa");
            company = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic");
            pDataOUT = new[] { company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT");
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL");
            if (Empty(pDataIN, 0))
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute");
            providerParams[ProviderName] = Params;
            Params = CommandText;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams");
            object kept;
            return providerParams.TryGetValue(ProviderName, out kept) ? kept : null;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providerParams.Keys);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords");
            RecsOut = Params.Length;
            string records = ProviderName + "|" + CommandText + "|" + string.Join(",", Params);
            Params = new object[] { "salida" };
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates");
            ErrorCount = Delta == null ? 1 : 0;
            return Delta == null ? "Delta vacío" : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest");
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest");
            return string.Join(",", Data);
        }
    }
}
