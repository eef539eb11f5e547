/*
 * Declares, under a fixed COM interface identifier, the session and business calls that
 * AppServerClient forwards to the WCF service. Array-valued arguments are typed as object so COM
 * callers can pass variants, and the implementation casts them to object[]. Set_Appserver is
 * expected to run first.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerProxy
{
    [ComVisible(true)]
    [Guid("5D123160-A0C0-4C29-AAB8-14AF1086E97B")]
    public interface IAppServerClient
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int Procesar(object pDataIn, out object pDataOut, out string pStError);

        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
