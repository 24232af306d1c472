// Stand-in for the collectors' API: runs the server on localhost (port as the first argument, 5080 by default) until Enter.
using System;

namespace MileLio.Stubs.ColectoresApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var puerto = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var servidor = new ServidorColectoresApi(puerto))
            {
                Console.WriteLine($"API de colectores (stand-in) en {servidor.Direccion}; Enter para terminar.");
                Console.ReadLine();
            }
        }
    }
}
