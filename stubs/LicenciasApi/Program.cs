// Stand-in for the licence server: runs the server on localhost (port as the first argument, 5082 by default) until Enter; it refuses everything.
using System;

namespace MileLio.Stubs.LicenciasApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var puerto = args.Length > 0 ? int.Parse(args[0]) : 5082;
            using (var servidor = new ServidorLicenciasApi(puerto))
            {
                Console.WriteLine($"Servidor de licencias (stand-in, rechaza todo) en {servidor.Direccion}; Enter para terminar.");
                Console.ReadLine();
            }
        }
    }
}
