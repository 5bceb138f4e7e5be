using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KEd3licaBD;
using Xunit;

// KEd3lica as a COM client uses it, against the stand-in application server hosted on localhost.
public class KEd3licaTests : IDisposable
{
    const string Address = "localhost:8733", Service = "KEd3licaWCF";
    /// <summary>
    /// Field initializers run before the constructor body, so the host is already listening when
    /// Set_Appserver points the client at it. The field is not readonly because RestartServer
    /// replaces it.
    /// </summary>
    ServiceHost host = AppServer.KEd3licaService.Open(Address, Service);
    readonly KEd3lica server = new KEd3lica();
    readonly StringWriter console = new StringWriter();
    /// <summary>
    /// The parameters and ownerData values start as "p" and "od", so the line the server echoes
    /// back shows exactly what was sent.
    /// </summary>
    object dataOut, parameters = "p", ownerData = "od";
    string error;
    int count;

    public KEd3licaTests()
    {
        Console.SetOut(console);
        server.Set_Appserver(Address, Service);
    }

    public void Dispose()
    {
        server.Dispose();
        host.Close();
    }

    void Login()
    {
        Assert.Equal(0, server.ProgramLogin(new object[] { "admin", "secret" }, out dataOut, out error));
    }

    void RestartServer()
    {
        // Closing the host ends the session, and the new host creates a fresh per-session
        // KEd3licaService whose login is null. Every call is then refused until the client logs in
        // again.
        host.Close();
        host = AppServer.KEd3licaService.Open(Address, Service);
    }

    static int Calls(StringWriter lines, string call)
    {
        // Split gives one more piece than there are matches. For example, "x A y A" split on "A"
        // gives three pieces, so the count is 2.
        return lines.ToString().Split(new[] { call }, StringSplitOptions.None).Length - 1;
    }

    object GetRecords()
    {
        return server.AS_GetRecords("prov", 5, out count, 0, "select", ref parameters, ref ownerData);
    }

    [Fact]
    public void ProgramLoginReturnsWhatTheServerMadeOfTheInput()
    {
        Login();
        Assert.Equal(new object[] { "admin", 2 }, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void RefusedLoginReturnsOneWithTheServersErrorText()
    {
        Assert.Equal(1, server.ProgramLogin(new object[] { "", "secret" }, out dataOut, out error));
        Assert.Equal("ProgramLogin: no user was given", error);
    }

    [Fact]
    public void CallBeforeLoginFailsWithTheServersFaultText()
    {
        // The server's fault reaches the caller as a COMException carrying the fault's text
        // unchanged.
        var ex = Assert.Throws<COMException>(() => server.AS_GetProviderNames());
        Assert.Equal("AS_GetProviderNames: the session has not logged in", ex.Message);
    }

    [Fact]
    public void GetRecordsSendsProviderCountCommandAndParams()
    {
        Login();
        parameters = new object[] { "a", 1 };
        // Two parameters give RecsOut 2, and the ref parameters are expected to come back as an
        // empty string.
        Assert.Equal("AS_GetRecords 'prov' | 5 | 0 | 'select' | ['a', 1] | 'od'", GetRecords());
        Assert.Equal(2, count);
        Assert.Equal("", parameters);
        // DBNull reaches the server as a one-element array holding an empty string, which gives
        // [''] and RecsOut 1.
        parameters = DBNull.Value;
        Assert.Equal("AS_GetRecords 'prov' | 5 | 0 | 'select' | [''] | 'od'", GetRecords());
        Assert.Equal(1, count);
        Assert.Equal("", parameters);
        Assert.Equal("prov,prov", server.AS_GetProviderNames());
    }

    [Fact]
    public void ApplyUpdatesReturnsErrorCountOwnerDataAndDBNullForNull()
    {
        Login();
        // ErrorCount is the number of bytes in the delta, here 3. OwnerData comes back as the
        // server's line, with the bytes shown as 01-02-03.
        Assert.Equal(new byte[] { 1, 2, 3 }, server.AS_ApplyUpdates("prov", new byte[] { 1, 2, 3 }, -1, out count, ref ownerData));
        Assert.Equal(3, count);
        Assert.Equal("AS_ApplyUpdates 'prov' | 01-02-03 | -1 | 'od'", ownerData);
        // With a null delta the caller is expected to get DBNull.Value rather than null.
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("prov", null, 0, out count, ref ownerData));
    }

    [Fact]
    public void DataRequestGetParamsAndRowRequestReachTheServer()
    {
        Login();
        Assert.Equal("AS_DataRequest 'prov' | ['a', 1]", server.AS_DataRequest("prov", new object[] { "a", 1 }));
        Assert.Equal("AS_DataRequest 'prov' | ['']", server.AS_DataRequest("prov", DBNull.Value));
        Assert.Equal("AS_GetParams 'prov' | 'od'", server.AS_GetParams("prov", ref ownerData));
        Assert.Equal("AS_RowRequest 'prov' | 01 | 2 | 'od'", server.AS_RowRequest("prov", new byte[] { 1 }, 2, ref ownerData));
    }

    [Fact]
    public void ExecuteSendsCommandTextAndParams()
    {
        Login();
        server.AS_Execute("prov", "delete", ref parameters, ref ownerData);
        Assert.Equal("AS_Execute 'prov' | 'delete' | 'p' | 'od'", parameters);
    }

    [Fact]
    public void GenericSendsAnArrayAndDBNullAsOneElement()
    {
        Login();
        Assert.Equal(2, server.Generic(new object[] { "a", 1 }, out dataOut));
        Assert.Equal(new object[] { "Generic ['a', 1]" }, dataOut);
        // DBNull counts as one element, so Generic returns 1, where the two-element array gave 2.
        Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "Generic ['']" }, dataOut);
    }

    [Fact]
    public void ProgramCallsReachTheServerAndReturnItsAnswers()
    {
        Login();
        DateTime before = DateTime.Now.AddSeconds(-1);
        Assert.InRange(server.BuscarFechaServidor(), before, DateTime.Now.AddSeconds(1));
        server.ActualizarSalidas("P01");
        server.BuscarPathProgramaArreglo(new object[] { "prog" }, "x=1", "T", "U", out dataOut);
        Assert.Equal(new object[] { "BuscarPathProgramaArreglo ['prog'] | 'x=1' | 'T' | 'U'" }, dataOut);
        Assert.Equal(2, server.GenerarRMT(new object[] { "a", "b" }));
        server.AsignaEmpresa(new object[] { "E1" });
        // These calls return nothing, so only the captured console lines show that they arrived.
        Assert.Contains("ActualizarSalidas 'P01'", console.ToString());
        Assert.Contains("GenerarRMT ['a', 'b']", console.ToString());
        Assert.Contains("AsignaEmpresa ['E1']", console.ToString());
    }

    [Fact]
    public void EjecutarSQLAndManejoTransacReturnCodeDataAndError()
    {
        Login();
        Assert.Equal(1, server.EjecutarSQL(new object[] { "update" }, out dataOut, out error));
        Assert.Equal(new object[] { "EjecutarSQL ['update']" }, dataOut);
        Assert.Equal("", error);
        Assert.Equal(2, server.ManejoTransac(new object[] { "begin", 1 }, out dataOut, out error));
        Assert.Equal(new object[] { "ManejoTransac ['begin', 1]" }, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login();
        server.Dispose();
        Assert.Throws<COMException>(() => server.BuscarFechaServidor());
    }

    [Fact]
    public void AfterARestartGetRecordsRetriesEjecutarSQLLogsInAgainAndExecuteAndManejoTransacFail()
    {
        Login();
        RestartServer();
        // The restarted host refuses any call until a login, so getting this line back means the
        // client logged in again and sent the call once more.
        Assert.Equal("AS_GetRecords 'prov' | 5 | 0 | 'select' | ['p'] | 'od'", GetRecords());
        RestartServer();
        var sql = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "update" }, out dataOut, out error));
        Assert.Contains("ingrese nuevamente", sql.Message);
        // Three logins in all: the test's own, the one behind the GetRecords retry and the one
        // tied to EjecutarSQL, which still ends in the 'ingrese nuevamente' error.
        Assert.Equal(3, Calls(console, "ProgramLogin ['admin', 'secret']"));
        RestartServer();
        Assert.Throws<COMException>(() => server.AS_Execute("prov", "delete", ref parameters, ref ownerData));
        // After AS_Execute fails, Set_Appserver and Login give the client a working session again
        // before ManejoTransac is tried.
        server.Set_Appserver(Address, Service);
        Login();
        RestartServer();
        var ex = Assert.Throws<COMException>(() => server.ManejoTransac(new object[] { "begin" }, out dataOut, out error));
        Assert.Contains("ingrese nuevamente", ex.Message);
    }

    // The server runs EjecutarSQL and AS_ApplyUpdates, then drops the session before the reply.
    class ReplyLosingWriter : StringWriter
    {
        public override void WriteLine(string value)
        {
            base.WriteLine(value);
            if (value.StartsWith("EjecutarSQL") || value.StartsWith("AS_ApplyUpdates")) OperationContext.Current.Channel.Abort();
        }
    }

    [Fact]
    public void EjecutarSQLAndApplyUpdatesWhoseReplyIsLostAreNotSentAgain()
    {
        var lines = new ReplyLosingWriter();
        Console.SetOut(lines);
        Login();
        Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "insert" }, out dataOut, out error));
        Assert.Throws<COMException>(() => server.AS_ApplyUpdates("prov", new byte[] { 1 }, -1, out count, ref ownerData));
        // Each line appears only once, so neither call was sent again after its reply was lost.
        Assert.Equal(1, Calls(lines, "EjecutarSQL ['insert']"));
        Assert.Equal(1, Calls(lines, "AS_ApplyUpdates 'prov' | 01"));
        // The test's own login plus two more made by the client around the lost replies.
        Assert.Equal(3, Calls(lines, "ProgramLogin"));
    }

    [Fact]
    public void RefusedLoginStopsTheRetry()
    {
        Login();
        server.ProgramLogin(new object[] { "" }, out dataOut, out error);
        RestartServer();
        var ex = Assert.Throws<COMException>(() => GetRecords());
        Assert.Equal("ProgramLogin: no user was given", ex.Message);
    }

    [Fact]
    public void ProgramLoginWithoutServerReturnsZeroWithTheError()
    {
        Login();
        host.Close();
        // With no host listening, ProgramLogin is expected to return 0, not 1, with 0 in dataOut
        // and the error filled in.
        Assert.Equal(0, server.ProgramLogin(new object[] { "admin" }, out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(error);
    }
}
