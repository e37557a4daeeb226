/*
 * Declares the COM-visible contract, under a fixed GUID, through which COM clients reach the
 * application server. It covers setting the two endpoint values, logging in, a generic call, the
 * server date, and running SQL. Set_Appserver comes first, because every other call goes through
 * the channel it opens.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRoninBD
{
    [ComVisible(true)]
    [Guid("497C26A1-8C8A-4BE9-9F12-BA378CF9A6FA")]
    public interface IKNmRonin
    {
        #region ClienteServidor

        /// <summary>
        /// Envio de valores AppServer
        /// </summary>
        /// <param name="valueA">Credencial A: Ip interno</param>
        /// <param name="valueB">Credencial B: Ip VPN</param>
        void Set_Appserver(string valueA, string valueB);
        #endregion

        #region Utilidades
        
        /// <summary>
        /// Returns a status code. InicializaServer treats 1 as a failed login and reports the
        /// reason from p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        #endregion

        #region Recursos Humanos
        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);
        
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);
        #endregion
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
