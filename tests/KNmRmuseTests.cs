using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KNmRmuseBD;
using Xunit;

/// <summary>
/// Hosts the stand-in application server on a free loopback port for the tests that share it.
/// </summary>
public class Servidor : IDisposable
{
	/// <summary>
	/// Fixed for the fixture's life, so after Reiniciar the host answers at the address that open
	/// clients already use.
	/// </summary>
	public readonly string Puerto;
	ServiceHost host;

	public Servidor()
	{
		// Port 0 lets the system choose a free port; the listener is stopped at once so the
		// service host can bind that port.
		TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
		libre.Start();
		Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
		libre.Stop();
		host = ServidorAplicaciones.Abrir(Puerto);
	}

	public void Reiniciar()
	{
		// The old host must close before the same port is opened again; the database is static, so
		// its tables survive the restart while every session is lost.
		host.Close();
		host = ServidorAplicaciones.Abrir(Puerto);
	}

	public void Dispose()
	{
		host.Close();
	}
}

[CollectionDefinition("Servidor")]
public class ColeccionServidor : ICollectionFixture<Servidor>
{
}

[Collection("Servidor")]
public class KNmRmuseTests
{
	readonly Servidor servidor;
	/// <summary>
	/// The out values of the last call land here for helpers and tests to read; xUnit makes a new
	/// instance for each test, so nothing carries over between tests.
	/// </summary>
	int resultado;
	object datos;
	string error;
	int filas;
	int errores;
	object dueno;

	public KNmRmuseTests(Servidor servidor)
	{
		this.servidor = servidor;
	}

	/// <summary>
	/// The login result is not asserted here, so tests of a refused login read resultado and error
	/// afterwards.
	/// </summary>
	KNmRmuse Cliente(string usuario = "ana")
	{
		KNmRmuse cliente = new KNmRmuse();
		cliente.Set_Appserver("localhost", servidor.Puerto);
		resultado = cliente.ProgramLogin(new object[] { usuario, "" }, out datos, out error);
		return cliente;
	}

	object[] SQL(KNmRmuse cliente, params object[] sentencia)
	{
		// Returns the affected row count as the only element for a statement without result
		// columns, otherwise one tab-joined string per row.
		Assert.Equal(0, cliente.EjecutarSQL(sentencia, out datos, out error));
		return (object[])datos;
	}

	object Leer(KNmRmuse cliente, string proveedor, int maximo, string consulta, object parametros)
	{
		object paquete = cliente.AS_GetRecords(proveedor, maximo, out filas, 0, consulta, ref parametros, ref dueno);
		// Every read expects the client to hand Params back as an empty string, whatever value was
		// sent.
		Assert.Equal("", parametros);
		return Texto(paquete);
	}

	static string Texto(object paquete)
	{
		return Encoding.UTF8.GetString((byte[])paquete);
	}

	[Fact]
	public void ProgramLogin_da_usuario_y_sesion_o_el_rechazo_del_servidor()
	{
		using (Cliente())
		{
			Assert.Equal(0, resultado);
			Assert.Equal("ana", ((object[])datos)[0]);
			Assert.NotEmpty((string)((object[])datos)[1]);
		}
		using (Cliente(""))
		{
			Assert.Equal(1, resultado);
			Assert.Contains("Usuario no válido", error);
		}
	}

	[Fact]
	public void AS_ApplyUpdates_guarda_y_AS_GetRecords_devuelve_hasta_Count()
	{
		using (KNmRmuse cliente = Cliente())
		{
			SQL(cliente, "CREATE TABLE GUARDADO (codigo, nombre)");
			// With no failed rows the client gives DBNull.Value and reports zero errors.
			Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("GUARDADO", Encoding.UTF8.GetBytes("1\tAna\n2\tLuis"), -1, out errores, ref dueno));
			Assert.Equal(0, errores);
			Assert.Equal("1\tAna\n2\tLuis", Leer(cliente, "GUARDADO", -1, null, DBNull.Value));
			Assert.Equal(2, filas);
			// Count 1 stops after the first row, so only "1\tAna" comes back and filas is 1.
			Assert.Equal("1\tAna", Leer(cliente, "GUARDADO", 1, null, DBNull.Value));
			Assert.Equal(1, filas);
		}
	}

	[Fact]
	public void AS_GetRecords_envia_un_escalar_como_parametro_de_CommandText()
	{
		using (KNmRmuse cliente = Cliente())
		{
			SQL(cliente, "CREATE TABLE CONSULTA (codigo, nombre)");
			SQL(cliente, "INSERT INTO CONSULTA VALUES (1, 'Ana'), (2, 'Luis')");
			// The scalar "Luis" binds to the single placeholder, so only codigo 2 is returned.
			Assert.Equal("2", Leer(cliente, "CONSULTA", -1, "SELECT codigo FROM CONSULTA WHERE nombre = ?", "Luis"));
		}
	}

	[Fact]
	public void Llamadas_del_proveedor()
	{
		using (KNmRmuse cliente = Cliente())
		{
			SQL(cliente, "CREATE TABLE PROVEEDOR (codigo, nombre)");
			object parametros = "Ana";
			// The number of affected rows comes back through Params: one inserted row gives 1.
			cliente.AS_Execute("PROVEEDOR", "INSERT INTO PROVEEDOR VALUES (1, ?)", ref parametros, ref dueno);
			Assert.Equal(1, parametros);
			SQL(cliente, "INSERT INTO PROVEEDOR VALUES (2, 'Luis')");

			Assert.Contains("PROVEEDOR", ((string)cliente.AS_GetProviderNames()).Split(','));
			Assert.Equal("codigo,nombre", cliente.AS_GetParams("PROVEEDOR", ref dueno));
			// The row is looked up by rowid, and Luis was inserted second, so rowid 2 finds him.
			Assert.Equal("2\tLuis", Texto(cliente.AS_RowRequest("PROVEEDOR", 2, 0, ref dueno)));
			// Rows are kept when their text contains "An", so only Ana's row matches.
			Assert.Equal("1\tAna", Texto(cliente.AS_DataRequest("PROVEEDOR", new object[] { "An" })));
		}
	}

	[Fact]
	public void EjecutarSQL_da_las_filas_o_el_error()
	{
		using (KNmRmuse cliente = Cliente())
		{
			SQL(cliente, "CREATE TABLE EJECUTAR (codigo, nombre)");
			Assert.Equal(new object[] { 1 }, SQL(cliente, "INSERT INTO EJECUTAR VALUES (?, ?)", 1, "Ana"));
			Assert.Equal(new object[] { "1\tAna" }, SQL(cliente, "SELECT * FROM EJECUTAR WHERE codigo = ?", 1));

			Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT * FROM NINGUNA" }, out datos, out error));
			Assert.Contains("NINGUNA", error);
		}
	}

	[Fact]
	public void Empresa_y_utilidades()
	{
		using (KNmRmuse cliente = Cliente())
		{
			cliente.AsignaEmpresa(new object[] { "E01" });
			// The return value is the input count, 2, and the company set just before is placed
			// first in the output.
			Assert.Equal(2, cliente.Generic(new object[] { "a", "b" }, out datos));
			Assert.Equal(new object[] { "E01", "a", "b" }, datos);

			// The count covers the whole shared RMT table, so 1 holds only while no other test
			// writes to it.
			Assert.Equal(1, cliente.GenerarRMT(new object[] { "x", "y" }));
			Assert.Equal(new object[] { "E01\tx\ty" }, SQL(cliente, "SELECT * FROM RMT"));

			cliente.ActualizarSalidas("P1");
			Assert.Equal(new object[] { "P1" }, SQL(cliente, "SELECT codigo FROM SALIDAS"));

			SQL(cliente, "INSERT INTO PROGRAMAS VALUES ('P1', '/bin/p1')");
			cliente.BuscarPathProgramaArreglo(new object[] { "P1", "P9" }, "-x", "A", "ana", out datos);
			// An unknown code still gets an empty slot, so results stay aligned with the input
			// codes.
			Assert.Equal(new object[] { "/bin/p1 -x", "" }, datos);

			Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}
	}

	[Fact]
	public void Una_llamada_sin_sesion_da_COMException_con_el_texto_del_servidor()
	{
		using (KNmRmuse cliente = new KNmRmuse())
		{
			cliente.Set_Appserver("localhost", servidor.Puerto);
			// Without a login the server's fault text, which names ProgramLogin, reaches the
			// caller inside a COMException.
			Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => cliente.AS_GetProviderNames()).Message);
		}
	}

	[Fact]
	public void Tras_reiniciar_el_servidor_se_reconecta_con_el_ultimo_login()
	{
		// The five clients log in before the restart, each to test one path afterwards;
		// rechazado's login is refused.
		KNmRmuse lectura = Cliente(), guardado = Cliente(), sql = Cliente(), nombres = Cliente(), rechazado = Cliente("");
		SQL(lectura, "CREATE TABLE REINICIO (codigo)");
		servidor.Reiniciar();

		// The read succeeds and the table is still there but empty, so the client reconnected with
		// its last login.
		Assert.Equal("", Leer(lectura, "REINICIO", -1, null, DBNull.Value));
		// Mono's first call on the old channel times out: that call is reported, not sent again.
		Assert.Throws<COMException>(() => guardado.AS_ApplyUpdates("REINICIO", Encoding.UTF8.GetBytes("1"), -1, out errores, ref dueno));
		Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "INSERT INTO REINICIO VALUES (2)" }, out datos, out error));
		// The retry works, and the next check shows a single row "1", so neither failed call was
		// sent again.
		Assert.Equal(DBNull.Value, guardado.AS_ApplyUpdates("REINICIO", Encoding.UTF8.GetBytes("1"), -1, out errores, ref dueno));
		Assert.Equal(new object[] { "1" }, SQL(sql, "SELECT codigo FROM REINICIO"));
		// This is the client's first call since the restart, so it gets the timeout, whose text is
		// checked.
		Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => nombres.AS_GetProviderNames()).Message);
		// Reconnecting replays the refused login, and the server's refusal comes back as a
		// COMException.
		Assert.Contains("Usuario no válido", Assert.Throws<COMException>(() => Leer(rechazado, "REINICIO", -1, null, DBNull.Value)).Message);
	}

	[Fact]
	public void Tras_Dispose_una_llamada_da_COMException()
	{
		KNmRmuse cliente = Cliente();
		cliente.Dispose();
		Assert.Throws<COMException>(() => cliente.AS_GetProviderNames());
	}
}
