/*
 * Drives KNmUlhpaBD.KNmUlhpa from the command line: args[0] and args[1] name the server and port,
 * args[2] and args[3] are the login for ProgramLogin, and args[4] and args[5] optionally give a
 * provider and command text for AS_GetRecords. The server date and provider names are queried only
 * when ProgramLogin returns 0; any COMException is printed instead.
 */
using System;
using System.Runtime.InteropServices;

namespace Cliente
{
    // Hace la parte del cliente Delphi: crea KNmUlhpaBD.KNmUlhpa, se conecta, ingresa y consulta.
    public static class Programa
    {
        public static void Main(string[] args)
        {
            KNmUlhpaBD.KNmUlhpa servidor = new KNmUlhpaBD.KNmUlhpa();
            try
            {
                servidor.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                int codigo = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + codigo + " " + error);
                if (codigo == 0)
                {
                    Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                    Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());
                    // Both a provider in args[4] and a command text in args[5] are needed, so at
                    // least six arguments must be given.
                    if (args.Length > 5)
                    {
                        int registros;
                        // DBNull.Value stands for no parameters; the tests show the server then
                        // receives one empty parameter, so registros comes back as 1.
                        object parametros = DBNull.Value;
                        object ownerData = null;
                        object respuesta = servidor.AS_GetRecords(args[4], -1, out registros, 0, args[5], ref parametros, ref ownerData);
                        Console.WriteLine("AS_GetRecords: " + respuesta + " (" + registros + " registros)");
                    }
                }
                servidor.Dispose();
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
        }
    }
}
