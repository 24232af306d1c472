// Stand-in for the blob store of attached files: runs the server on localhost (port as the first argument, 5084 by default) until Enter.
using System;

namespace MileLio.Stubs.AlmacenamientoArchivos
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var puerto = args.Length > 0 ? int.Parse(args[0]) : 5084;
            using (var servidor = new ServidorAlmacenamientoArchivos(puerto))
            {
                Console.WriteLine($"Almacenamiento de archivos (stand-in) en {servidor.Direccion}; Enter para terminar.");
                Console.ReadLine();
            }
        }
    }
}
