// Does what a COM client does with the library: Cliente.exe HOST PORT USER.
using System;
using System.Text;
using KNmRmuseBD;

namespace Cliente
{
	class Program
	{
		static int Main(string[] args)
		{
			KNmRmuse servidor = new KNmRmuse();
			// Host and port are passed as strings exactly as typed; fewer than three arguments
			// makes the args indexing throw before any call is made.
			servidor.Set_Appserver(args[0], args[1]);

			object datos;
			string error;
			// A result of 1 means the server refused the login and error holds its reason;
			// otherwise the second element of datos is the session id.
			if (servidor.ProgramLogin(new object[] { args[2], "" }, out datos, out error) == 1)
			{
				Console.WriteLine(error);
				servidor.Dispose();
				return 1;
			}
			Console.WriteLine("Sesión: " + ((object[])datos)[1]);

			servidor.EjecutarSQL(new object[] { "DROP TABLE IF EXISTS CLIENTES" }, out datos, out error);
			servidor.EjecutarSQL(new object[] { "CREATE TABLE CLIENTES (codigo, nombre)" }, out datos, out error);

			int errores;
			object dueno = null;
			// The packet is UTF-8 text with one row per line and tab-separated fields, so this
			// stores two rows of two fields each.
			servidor.AS_ApplyUpdates("CLIENTES", Encoding.UTF8.GetBytes("1\tAna\n2\tLuis"), -1, out errores, ref dueno);

			int filas;
			object parametros = DBNull.Value;
			// Count -1 asks for every row, and the packet comes back as bytes in the same
			// line-and-tab text.
			object paquete = servidor.AS_GetRecords("CLIENTES", -1, out filas, 0, null, ref parametros, ref dueno);
			Console.WriteLine(Encoding.UTF8.GetString((byte[])paquete));

			Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
			servidor.Dispose();
			return 0;
		}
	}
}
