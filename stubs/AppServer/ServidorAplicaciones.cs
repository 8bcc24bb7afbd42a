// Stand-in for the application server: it answers the IKNmRmuseWCF contract from one in-memory
// SQLite database, shared by all sessions. A provider name is a table name, and a data packet is
// UTF-8 text in a byte[], one row a line, fields separated by tabs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Text;
using Mono.Data.Sqlite;

using KNmRmuseBD.ServiceReference;

namespace AppServer
{
	[ServiceBehavior(IncludeExceptionDetailInFaults = true)]
	public class ServidorAplicaciones : IKNmRmuseWCF
	{
		static readonly SqliteConnection bd = Conectar();

		bool conectado;
		string empresa = "";

		/// <summary>
		/// Hosts the service at net.tcp://localhost:{puerto}/IKNmRmuseWCF and opens it.
		/// </summary>
		public static ServiceHost Abrir(string puerto)
		{
			ServiceHost host = new ServiceHost(typeof(ServidorAplicaciones));
			host.AddServiceEndpoint(typeof(IKNmRmuseWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKNmRmuseWCF");
			host.Open();
			return host;
		}

		static SqliteConnection Conectar()
		{
			SqliteConnection conexion = new SqliteConnection("Data Source=:memory:");
			conexion.Open();
			new SqliteCommand("CREATE TABLE SALIDAS (codigo, fecha); CREATE TABLE RMT (empresa, datos); CREATE TABLE PROGRAMAS (codigo, ruta)", conexion).ExecuteNonQuery();
			return conexion;
		}

		void Sesion()
		{
			if (!conectado)
			{
				throw new FaultException("La sesión no ha iniciado: llame primero a ProgramLogin");
			}
		}

		static string Tabla(string nombre)
		{
			return "\"" + nombre.Replace("\"", "\"\"") + "\"";
		}

		static object[] Parametros(object valor)
		{
			return valor == null ? new object[0] : valor as object[] ?? new object[] { valor };
		}

		static SqliteCommand Comando(string sql, IEnumerable<object> parametros)
		{
			SqliteCommand comando = new SqliteCommand(sql, bd);
			foreach (object valor in parametros)
			{
				comando.Parameters.Add(new SqliteParameter { Value = valor });
			}
			return comando;
		}

		/// <summary>
		/// Runs the query and gives its rows as lines of tab-separated fields, at most maximo when
		/// maximo >= 0.
		/// </summary>
		static List<string> Filas(string sql, IEnumerable<object> parametros, int maximo)
		{
			lock (bd)
			{
				using (SqliteCommand comando = Comando(sql, parametros))
				using (IDataReader lector = comando.ExecuteReader())
				{
					return Leer(lector, maximo);
				}
			}
		}

		static List<string> Leer(IDataReader lector, int maximo)
		{
			List<string> filas = new List<string>();
			while ((maximo < 0 || filas.Count < maximo) && lector.Read())
			{
				string[] campos = new string[lector.FieldCount];
				for (int i = 0; i < campos.Length; i++)
				{
					campos[i] = Convert.ToString(lector.GetValue(i), CultureInfo.InvariantCulture);
				}
				filas.Add(string.Join("\t", campos));
			}
			return filas;
		}

		static int Ejecutar(string sql, IEnumerable<object> parametros)
		{
			lock (bd)
			{
				using (SqliteCommand comando = Comando(sql, parametros))
				{
					return comando.ExecuteNonQuery();
				}
			}
		}

		static byte[] Paquete(IEnumerable<string> filas)
		{
			return Encoding.UTF8.GetBytes(string.Join("\n", filas));
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Sesion();
			List<string> fallas = new List<string>();
			foreach (string fila in Encoding.UTF8.GetString((byte[])Delta).Split('\n').Where(f => f.Length > 0))
			{
				string[] campos = fila.Split('\t');
				try
				{
					Ejecutar("INSERT INTO " + Tabla(ProviderName) + " VALUES (" + string.Join(", ", campos.Select(c => "?")) + ")", campos);
				}
				catch (SqliteException ex)
				{
					fallas.Add(ex.Message);
				}
			}
			ErrorCount = fallas.Count;
			return fallas.Count == 0 ? null : string.Join("\n", fallas);
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			Sesion();
			List<string> filas = string.IsNullOrEmpty(CommandText)
				? Filas("SELECT * FROM " + Tabla(ProviderName), new object[0], Count)
				: Filas(CommandText, Params, Count);
			RecsOut = filas.Count;
			return Paquete(filas);
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Sesion();
			string texto = Convert.ToString(Data[0], CultureInfo.InvariantCulture);
			return Paquete(Filas("SELECT * FROM " + Tabla(ProviderName), new object[0], -1).Where(f => f.Contains(texto)));
		}

		public object AS_GetProviderNames()
		{
			Sesion();
			return string.Join(",", Filas("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", new object[0], -1));
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Sesion();
			return string.Join(",", Filas("SELECT name FROM pragma_table_info(?)", new object[] { ProviderName }, -1));
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			Sesion();
			return Paquete(Filas("SELECT * FROM " + Tabla(ProviderName) + " WHERE rowid = ?", new object[] { Row }, -1));
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Sesion();
			Params = Ejecutar(CommandText, Parametros(Params));
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			string usuario = Convert.ToString(pDataIN[0], CultureInfo.InvariantCulture);
			if (usuario == "")
			{
				pDataOUT = new object[0];
				pStError = "Usuario no válido: ingrese un usuario";
				return 1;
			}
			conectado = true;
			pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
			pStError = "";
			return 0;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Sesion();
			pDataOUT = new object[] { empresa }.Concat(pDataIN).ToArray();
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			Sesion();
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Sesion();
			Ejecutar("INSERT INTO SALIDAS (codigo, fecha) VALUES (?, ?)", new object[] { pStCodProg, DateTime.Now });
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Sesion();
			pDataOUT = pArrPrograma.Select(codigo => Filas("SELECT ruta FROM PROGRAMAS WHERE codigo = ?", new object[] { codigo }, 1)
				.Select(ruta => ruta + " " + pStParams).FirstOrDefault() ?? "").ToArray<object>();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Sesion();
			Ejecutar("INSERT INTO RMT (empresa, datos) VALUES (?, ?)", new object[] { empresa, string.Join("\t", pDataIN) });
			return Convert.ToInt32(Filas("SELECT COUNT(*) FROM RMT", new object[0], -1)[0]);
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			Sesion();
			empresa = Convert.ToString(pDataIN[0], CultureInfo.InvariantCulture);
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Sesion();
			pStError = "";
			try
			{
				lock (bd)
				{
					using (SqliteCommand comando = Comando((string)pDataIN[0], pDataIN.Skip(1)))
					using (IDataReader lector = comando.ExecuteReader())
					{
						pDataOUT = lector.FieldCount == 0 ? new object[] { lector.RecordsAffected } : Leer(lector, -1).ToArray<object>();
					}
				}
				return 0;
			}
			catch (SqliteException ex)
			{
				pDataOUT = new object[0];
				pStError = ex.Message;
				return 1;
			}
		}
	}
}
