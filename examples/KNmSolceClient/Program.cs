// Hace la parte del host COM de Delphi: crea KNmSolce y lo llama directamente.
// Uso: mono KNmSolceClient.exe HOST PUERTO USUARIO CLAVE [SQL]
using System;
using KNmSolceBD;

namespace KNmSolceClient
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The user and password go to ProgramLogin as a two-element array, taken from the
            // third and fourth arguments.
            var kNmSolce = new KNmSolce();
            kNmSolce.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            var codigo = kNmSolce.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + codigo + " datos: " + Texto(dataOut) + " error: " + error);
            Console.WriteLine("BuscarFechaServidor: " + kNmSolce.BuscarFechaServidor());
            // SQL runs only when a fifth argument is given, and it is sent as a one-element array.
            if (args.Length > 4)
            {
                codigo = kNmSolce.EjecutarSQL(new object[] { args[4] }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + codigo + " datos: " + Texto(dataOut) + " error: " + error);
            }
            kNmSolce.Dispose();
        }

        /// <summary>
        /// Arrays print as their elements joined by commas, so { "admin" } prints as admin. Any
        /// other value goes through Convert.ToString, so null prints as an empty string.
        /// </summary>
        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : string.Join(",", arreglo);
        }
    }
}
