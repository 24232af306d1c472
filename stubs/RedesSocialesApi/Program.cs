// Stand-in for the social network's user API: runs the server on localhost (port as the first argument, 5083 by default) until Enter.
using System;

namespace MileLio.Stubs.RedesSocialesApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var puerto = args.Length > 0 ? int.Parse(args[0]) : 5083;
            using (var servidor = new ServidorRedesSocialesApi(puerto))
            {
                Console.WriteLine($"API de redes sociales (stand-in) en {servidor.Direccion}; Enter para terminar.");
                Console.ReadLine();
            }
        }
    }
}
