// Stand-in for the application server, which can't be had here: not a rebuild of it. It hosts the
// IKEd3licaWCF contract over net.tcp, and every reply is computed from the request it answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KEd3licaBD.ServiceReference;

namespace AppServer
{
    // Mono sends a fault's own text to the client only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KEd3licaService : IKEd3licaWCF
    {
        object[] login;
        readonly List<string> providers = new List<string>();

        static void Main(string[] args)
        {
            ServiceHost host = Open(args[0], args[1]);
            Console.WriteLine("Listening at net.tcp://{0}/{1}; Enter stops it.", args[0], args[1]);
            Console.ReadLine();
            host.Close();
        }

        /// <summary>Listens at net.tcp://{server}/{service}, as KactusDiscovery.ServiceWrapper connects.</summary>
        public static ServiceHost Open(string server, string service)
        {
            var host = new ServiceHost(typeof(KEd3licaService));
            host.AddServiceEndpoint(typeof(IKEd3licaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + server + "/" + service);
            host.Open();
            return host;
        }

        static string Text(object value)
        {
            if (value is object[] array) return "[" + string.Join(", ", array.Select(Text)) + "]";
            if (value is byte[] bytes) return BitConverter.ToString(bytes);
            if (value is string text) return "'" + text + "'";
            return Convert.ToString(value);
        }

        /// <summary>Writes the call's line to the console and answers it, once the session has logged in.</summary>
        string Receive(string operation, params object[] values)
        {
            string line = operation + " " + string.Join(" | ", values.Select(Text));
            Console.WriteLine(line);
            if (login == null) throw new FaultException(operation + ": the session has not logged in");
            return line;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Text(pDataIN));
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "ProgramLogin: no user was given";
                return 1;
            }
            login = pDataIN;
            pDataOUT = new object[] { pDataIN[0], pDataIN.Length };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = Receive("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = Delta is byte[] bytes ? bytes.Length : 0;
            return Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string line = Receive("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            providers.Add(ProviderName);
            RecsOut = Params.Length;
            return line;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Receive("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Receive("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Receive("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Receive("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Receive("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Receive("Generic", (object)pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Receive("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Receive("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Receive("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua) };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Receive("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Receive("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { Receive("EjecutarSQL", (object)pDataIN) };
            pStError = "";
            return pDataIN.Length;
        }

        public int ManejoTransac(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pDataOut = new object[] { Receive("ManejoTransac", (object)pDataIn) };
            pStError = "";
            return pDataIn.Length;
        }
    }
}
