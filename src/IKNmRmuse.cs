/*
 * Declares the COM-visible interface, under a fixed GUID, that KNmRmuse exposes to COM clients:
 * channel setup, login, and a set of server operations that mostly take and return untyped object
 * values.
 */
using System.Runtime.InteropServices;

using Midas;


namespace KNmRmuseBD
{
	[ComVisible(true), Guid("37E367D3-DEE9-4910-9447-111E7A4B9221")]

	public interface IKNmRmuse
	{
		void Set_Appserver(string valueA, string valueB);
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);

		System.DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
}
