// Plain stand-in for the application service behind IAppServerService, which can't be had here.
// Each answer is computed from what the call receives: see README.md.
using AppServerProxy.ServiceReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        /// <summary>Every line that any instance wrote, in order.</summary>
        public static readonly List<string> Calls = new List<string>();

        string user;
        readonly List<string> providers = new List<string>();

        /// <summary>Opens the service on net.tcp://localhost:{port}/{name}, as ServiceWrapper binds.</summary>
        public static ServiceHost Open(int port, string name)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + name);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]), args[1]);
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/" + args[1] + "; press Enter to stop.");
            Console.ReadLine();
            host.Close();
        }

        static string Text(object value)
        {
            if (value is Array)
            {
                return string.Join(",", ((Array)value).Cast<object>().Select(Text));
            }
            return value == null ? "null" : value.ToString();
        }

        /// <summary>Writes and keeps the line for one call; every call but ProgramLogin needs a login.</summary>
        string Log(string operation, params object[] args)
        {
            string line = operation + "(" + string.Join("; ", args.Select(Text)) + ")";
            Console.WriteLine(line);
            lock (Calls)
            {
                Calls.Add(line);
            }
            if (user == null && operation != "ProgramLogin")
            {
                throw new FaultException(operation + ": a login is required first");
            }
            return line;
        }

        string Provider(string name)
        {
            if (!providers.Contains(name))
            {
                providers.Add(name);
            }
            return name;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", Provider(ProviderName), Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Log("AS_GetRecords", Provider(ProviderName), Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Log("AS_DataRequest", Provider(ProviderName), Data);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Log("AS_GetParams", Provider(ProviderName), OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Log("AS_RowRequest", Provider(ProviderName), Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", Provider(ProviderName), CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            string name = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(name))
            {
                pDataOUT = new object[0];
                pStError = "Login refused: no user was given";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Log("Procesar", (object)pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Log("Progreso", (object)pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }
    }
}
