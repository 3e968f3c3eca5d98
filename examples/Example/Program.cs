using System;
using KBpRfaccBD;

namespace Example
{
    /// <summary>
    /// Does the COM client's part: Example HOST PORT.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KBpRfacc client = new KBpRfacc();
            client.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int login = client.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Join(dataOut) + error);

            Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());

            int count = client.Generic(new object[] { "consulta", 42 }, out dataOut);
            Console.WriteLine("Generic: " + count + " " + Join(dataOut));

            count = client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + count + " " + Join(dataOut) + error);

            int recsOut;
            // A single string rather than an array. The tests expect a single value to reach the
            // service as a one-element parameter list.
            object parameters = "cliente";
            object ownerData = null;
            object records = client.AS_GetRecords("dspClientes", -1, out recsOut, 0, "SELECT * FROM CLIENTES", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " " + records);

            client.Dispose();
        }

        static string Join(object data)
        {
            // An object array prints as comma-separated items. Anything else goes through
            // Convert.ToString, so a null output prints as an empty string.
            return data is object[] ? string.Join(", ", (object[])data) : Convert.ToString(data);
        }
    }
}
