// Does the COM client's part, as there is no COM here: server host:port, service name, user,
// password, command text.
using System;
using KEd3licaBD;

class Program
{
    static void Main(string[] args)
    {
        // Disposing the client at the end of the block ends its use of the server. Later calls
        // then fail with a COMException.
        using (var server = new KEd3lica())
        {
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // User and password go to the server as a two-element array. The code is printed along
            // with the data the server made of them.
            int code = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: {0}, out: {1}, error: {2}", code, Text(dataOut), error);
            Console.WriteLine("BuscarFechaServidor: {0}", server.BuscarFechaServidor());
            int recsOut;
            // AS_GetRecords takes these two by ref, so they must be object variables. They are
            // sent with Count -1 and Options 0.
            object parameters = DBNull.Value, ownerData = "";
            object records = server.AS_GetRecords("", -1, out recsOut, 0, args[4], ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: {0}, RecsOut: {1}", records, recsOut);
        }
    }

    static string Text(object value)
    {
        return value is object[] array ? string.Join(", ", array) : Convert.ToString(value);
    }
}
