/*
 * Declares the COM-visible contract, under a fixed GUID, that COM clients call. It covers choosing
 * the service host and port, logging in, and business operations whose loosely typed object
 * arguments the implementing class converts to object arrays for a WCF service.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpRfaccBD
{
    [ComVisible(true)]
    [Guid("A0AD0051-498A-4A12-84F9-FF621B31EBF6")]
    public interface IKBpRfacc
    {
        void Set_Appserver(string host, string port); //configura servicio

        #region ProgramLogin
        /// <summary>
        /// p_data_in must hold an object array. The implementation keeps it so it can log in again
        /// after a reconnect, where a result of 1 counts as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        #endregion

        #region Generic
        int Generic(object pDataIN, out object pDataOUT);
        #endregion

        #region BuscarFechaServidor
        DateTime BuscarFechaServidor();
        #endregion

        #region ActualizarSalidas
        void ActualizarSalidas(string pStCodProg);
        #endregion

        #region BuscarPathProgramaArreglo
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        #endregion

        #region GenerarRMT
        int GenerarRMT(object pDataIN);
        #endregion GenerarRMT


        #region AsignaEmpresa
        void AsignaEmpresa(object pDataIN);
        #endregion AsignaEmpresa

        #region EjecutarSQL
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        #endregion

    }
}
