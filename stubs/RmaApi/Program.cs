// Stand-in for the returns (RMA) service: runs the server on localhost (port as the first argument, 5081 by default) until Enter.
using System;

namespace MileLio.Stubs.RmaApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var puerto = args.Length > 0 ? int.Parse(args[0]) : 5081;
            using (var servidor = new ServidorRmaApi(puerto))
            {
                Console.WriteLine($"Servicio de RMA (stand-in) en {servidor.Direccion}; Enter para terminar.");
                Console.ReadLine();
            }
        }
    }
}
