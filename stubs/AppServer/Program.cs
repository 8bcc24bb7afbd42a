// Stand-in for the application server that KNmRmuse calls over net.tcp: it hosts
// ServidorAplicaciones on the port given, so that every job of the library can run here.
using System;
using System.Threading;

namespace AppServer
{
	class Program
	{
		static void Main(string[] args)
		{
			using (System.ServiceModel.ServiceHost host = ServidorAplicaciones.Abrir(args[0]))
			{
				Console.WriteLine("Servidor en net.tcp://localhost:" + args[0] + "/IKNmRmuseWCF; Enter para terminar");
				// Without a console, serve until the process ends.
				if (Console.ReadLine() == null)
				{
					Thread.Sleep(Timeout.Infinite);
				}
			}
		}
	}
}
