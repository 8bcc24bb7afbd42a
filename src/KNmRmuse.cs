/*
 * Adapts COM callers to a session-bound WCF service. Each public method reshapes COM-style
 * arguments, such as DBNull or a single value, into the object[] forms the contract takes, calls
 * the channel held in com, and rethrows most failures as COMException. Set_Appserver opens the
 * channel and must run first, and ProgramLogin records its input. On a CommunicationException,
 * seven methods call InicializaServer to open a fresh channel and replay that login, then repeat
 * the call once; the rest report the failure. Server faults keep only their message, most other
 * errors add the exception type name, and most timeouts use the inactivity text in Message.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;

using KNmRmuseBD.ServiceReference;
using System.ServiceModel;

namespace KNmRmuseBD
{


	/// <summary>
	/// COM clients create this class by its ProgId or GUID, and AutoDual exposes all its public
	/// methods for early and late binding, including the AS_ methods that IKNmRmuse does not
	/// declare.
	/// </summary>
	[ComVisible(true)]
	[Guid("89067A75-B299-4B16-AAA5-D47D86EB8ADA"),
	ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmRmuseBD.KNmRmuse")]

	public class KNmRmuse : IKNmRmuse, IAppServer, IDisposable
	{
		// variables inicio
		IKNmRmuseWCF com;

		/// <summary>
		/// Input of the last ProgramLogin call, replayed by InicializaServer on each reconnect.
		/// </summary>
		object g_data_in;
		/// <summary>
		/// Out targets for the replayed login; g_Txterror becomes the COMException text when that
		/// login returns 1.
		/// </summary>
		object g_data_out;
		string g_Txterror;

		/// <summary>
		/// Host and port from the last Set_Appserver call, reused by InicializaServer to rebuild
		/// the channel.
		/// </summary>
		string g_servidor;
		string g_puerto;
		// variables fin

		private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


		/// <summary>
		/// Leaves com null, so Set_Appserver must run before any remote call; until then each call
		/// fails inside its try and surfaces as a COMException.
		/// </summary>
		public KNmRmuse()
		{

		}

		/// <summary>
		/// The service contract requires a session, so a new channel has no login until one is
		/// replayed on it. A result of 1 throws, so a caller's retry never runs on a channel that
		/// has not logged in; any other result counts as success.
		/// </summary>
		private void InicializaServer()
		{
			// Must come before the login, because the login has to run on the new channel that the
			// retrying caller then uses.
			Set_Appserver(g_servidor, g_puerto);
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
			{
				throw new System.Runtime.InteropServices.COMException(g_Txterror);
			}
		}
        
		/// <summary>
		/// Connects to the server at host valueA and port valueB. Replaces the channel on every
		/// call and aborts the previous one.
		/// </summary>
		public void Set_Appserver(string valueA, string valueB)
		{
			g_servidor = valueA;
			g_puerto = valueB;

			// Abort rather than Close, because the old channel may be faulted, and Close on a
			// faulted channel throws. The cast requires com to be a WCF client channel.
			if (com != null) { ((System.ServiceModel.IClientChannel)com).Abort(); }

			// Only the wrapper's Channel is kept; the wrapper object itself is not stored.
			ServiceWrapper<IKNmRmuseWCF> sw = new ServiceWrapper<IKNmRmuseWCF>(valueA, valueB);
			com = sw.Channel;
			
		}

		private void OnChannelFaulted(object sender, EventArgs e)
		{	

		}

		/// <summary>
		/// A connection failure reconnects and retries once; a second failure propagates from the
		/// catch block without COM wrapping. A timeout reconnects but does not resend the delta,
		/// which the server may already have applied, and is reported as a COMException.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{

			object ls_retorno;

			try
			{
				ls_retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				// A null result is returned as DBNull.Value, which a COM caller receives as a null
				// variant.
				if (ls_retorno == null) { return System.DBNull.Value; } else { return ls_retorno; }
			}

			catch (FaultException ex)
			{
				// FaultException derives from CommunicationException, so this catch must stay
				// above that one, or server faults would trigger a reconnect and a resend.
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}

			catch (System.ServiceModel.CommunicationException)
			{

				InicializaServer();
				ls_retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (ls_retorno == null) { return System.DBNull.Value; } else { return ls_retorno; }

			}
			catch (System.TimeoutException ex)
			{
				InicializaServer();
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}

			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			object ls_retorno;

			// A null CommandText is sent as an empty string.
			if (CommandText == null) { CommandText = ""; }

			// DBNull becomes "", which the next step wraps, so the server receives a one-element
			// array holding "".
			if (Params is System.DBNull)
			{
				Params = "";
			}

			object[] pData;

			// An array is passed as it is; any other single value, for example the int 5, is sent
			// as new object[] { 5 }.
			if (Params is object[] && !(Params is System.DBNull))
			{
				pData = (object[])Params;
			}
			else
			{
				pData = new object[1];
				pData[0] = Params;
			}

			try
			{
				ls_retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pData, ref OwnerData);
				// Params is reset to "" on return, so the caller never sees values the server
				// writes back into pData.
				Params = "";
				return ls_retorno;
			}

			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}

			catch (System.ServiceModel.CommunicationException )
			{
				// Reconnect and resend the same pData once; a second failure propagates from this
				// catch without COM wrapping.
				InicializaServer();
				ls_retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pData, ref OwnerData);
				Params = "";
				return ls_retorno;
			}

			catch (System.TimeoutException )
			{
				// Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here also reconnects and
				// repeats the call.
				InicializaServer();
				ls_retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pData, ref OwnerData);
				Params = "";
				return ls_retorno;
			}

			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);

			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] pData;

			// The cast is outside the try, so a Data that is not an object array throws
			// InvalidCastException straight to the caller; a null Data is sent as a null array,
			// and DBNull is sent as { "" }.
			if (!(Data is System.DBNull))
			{
				pData = (object[])Data;
			}
			else
			{
				pData = new object[1];
				pData[0] = "";
			}
			try
			{
				return com.AS_DataRequest(ProviderName, pData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException )
			{
				// Single retry on a new channel. A timeout, by contrast, does not reconnect and
				// reports the fixed inactivity text instead of the exception message.
				InicializaServer();
				return com.AS_DataRequest(ProviderName, pData);
			}
			catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message); }
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);

			}
		}

		public object AS_GetProviderNames()
		{
			try
			{
				return com.AS_GetProviderNames();
			}

			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}

			catch (System.ServiceModel.CommunicationException)
			{

				// Same single retry after reconnect as in AS_DataRequest.
				InicializaServer();
				return com.AS_GetProviderNames();

			}
			catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message); }
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}

			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}

			catch (System.ServiceModel.CommunicationException )
			{
				// Same single retry after reconnect as in AS_DataRequest.
				InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);

			}
			catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message); }
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{

				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}

			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}

			catch (System.ServiceModel.CommunicationException)
			{
				// Same single retry after reconnect as in AS_DataRequest.
				InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);


			}
			catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message); }
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}

			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}

			catch (System.ServiceModel.CommunicationException ex)
			{
				// No reconnect or retry here: a connection failure is reported with only its
				// message, and the failed channel stays in com.
				throw new System.Runtime.InteropServices.COMException(ex.Message);
				
			}
			catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message); }
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}

		}

		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{

			try
			{
				// Saved before the call, so a later reconnect replays this input even if this
				// login is refused.
				g_data_in = p_data_in;

				object[] p_data_out_1;


				// A non-array input throws InvalidCastException inside the try, and the last catch
				// turns it into a COMException with only its message.
				object[] pData = (object[])p_data_in;

				int ls_retorno = com.ProgramLogin(pData, out p_data_out_1, out p_txtError);

				p_data_out = p_data_out_1;

				return ls_retorno;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				// Connection and timeout failures do not throw here. They return 1, the refused
				// login's result, with the message in p_txtError, so InicializaServer reports them.
				p_data_out = 0;

				p_txtError = ex.Message;
				return 1;
			}
			catch (System.TimeoutException ex) { p_data_out = 0; p_txtError = ex.Message; return 1; }
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
		}

		public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] pData;

			// DBNull input is sent as { "" }. The cast is outside the try, so a non-array input
			// throws InvalidCastException without COM wrapping.
			if (pDataIN is System.DBNull)
			{
				pData = new object[1];
				pData[0] = "";
			}
			else
			{
				pData = (object[])pDataIN;
			}
			try
			{

				object[] p_data_out_1;

				int ls_retorno = com.Generic(pData, out p_data_out_1);
				pDataOUT = p_data_out_1;

				return ls_retorno;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				// No reconnect here: a connection failure reports the type name and the inactivity
				// text, not the exception message.
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
			}
			catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message); }
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public System.DateTime BuscarFechaServidor()
		{
			try
			{
				// The service's DateTime is returned unchanged. No failure reconnects, and the
				// messages put two spaces after the type name.
				return com.BuscarFechaServidor();
			}

			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}

			catch (System.ServiceModel.CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
			}
			catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message); }
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			try
			{

				 // Handled like BuscarFechaServidor: no reconnect on any failure.
				 com.ActualizarSalidas(pStCodProg);
			}
				
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}

			catch (System.ServiceModel.CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);

			}
			catch (System.TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}
		

		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		{
			try
			{
				// The cast is inside the try, so a non-array pArrPrograma surfaces as a
				// COMException naming InvalidCastException.
				object[] pDataIN = (object[])pArrPrograma;
				object[] p_data_out_1;

				com.BuscarPathProgramaArreglo(pDataIN, pStParams, pStTipUsua, pStCodUsua, out p_data_out_1);

				pDataOUT = p_data_out_1;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public int GenerarRMT(object pDataIN)
		{
			try
			{
				object[] pData = (object[])pDataIN;

				// The service's int result is returned unchanged; no failure reconnects.
				return com.GenerarRMT(pData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}

			catch (System.ServiceModel.CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void AsignaEmpresa(object pDataIN)
		{
			try
			{
				// As in GenerarRMT, a failed cast or a remote failure becomes a COMException
				// without reconnecting.
				object[] pData = (object[])pDataIN;

				com.AsignaEmpresa(pData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (System.TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}


		/// <summary>
		/// Retries once after a connection failure. The retry re-casts pDataIN because the try
		/// block's locals are out of scope in the catch. A timeout reconnects but does not run the
		/// statement again, as the server may already have run it, and is reported as a
		/// COMException.
		/// </summary>
		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
				object[] pData = (object[])pDataIN;
				object[] p_data_out_1;

				int retorno = com.EjecutarSQL(pData, out p_data_out_1, out pStError);



				pDataOUT = p_data_out_1;

				return retorno;

			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}

			catch (System.ServiceModel.CommunicationException)
			{
				// InicializaServer throws if the replayed login returns 1, so the statement is
				// only resent on a channel that has logged in.
				InicializaServer();
				object[] pData = (object[])pDataIN;
				object[] p_data_out_1;

				int retorno = com.EjecutarSQL(pData, out p_data_out_1, out pStError);

				

				pDataOUT = p_data_out_1;

				return retorno;
				
			}
			catch (System.TimeoutException ex)
			{
				InicializaServer();
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}


		public void Dispose()
		{
			// Does nothing when Set_Appserver never ran.
			if (com != null)
			{
				// A faulted channel is aborted because Close on it would throw; a healthy channel
				// is closed, which ends its session.
				if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
				{
					((System.ServiceModel.IClientChannel)com).Abort();
				}
				else
				{
					((System.ServiceModel.IClientChannel)com).Close();
				}
			}
		}
	}


}
