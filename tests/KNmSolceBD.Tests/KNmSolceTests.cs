/*
 * Runs xUnit tests of KNmSolce against the KNmSolceWCF gateway service, hosted in this process.
 * xUnit makes a new instance for each test, so each test gets its own host on a free loopback
 * port, and Dispose closes it. Helpers point a client at that port (Nuevo), log it in (Conectar),
 * capture what the service prints (Salida) and restart the host on the same port (Reiniciar). The
 * service answers with the input length, the echoed array or text built from the arguments, so
 * each expected value can be traced back to its call. Service faults are expected to reach the
 * caller as COMException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmSolceBD;
using Xunit;

namespace KNmSolceBD.Tests
{
    // Cada prueba llama KNmSolce contra el stand-in del gateway, abierto en un puerto de loopback propio.
    public class KNmSolceTests : IDisposable
    {
        /// <summary>
        /// The port stays fixed for the life of the instance, so Reiniciar can reopen the host
        /// where existing clients already point.
        /// </summary>
        private readonly int puerto;
        private ServiceHost host;

        public KNmSolceTests()
        {
            // Port 0 lets the OS choose a free port, and stopping the listener frees it for the
            // service host. Only Clientes and Empleados pass the service's provider check.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KNmSolceWCF.KNmSolceWCF.Abrir(puerto, new[] { "Clientes", "Empleados" });
        }

        /// <summary>
        /// Abort drops the host at once, without a graceful close of the sessions the tests leave
        /// open.
        /// </summary>
        public void Dispose()
        {
            host.Abort();
        }

        private KNmSolce Nuevo()
        {
            var kNmSolce = new KNmSolce();
            kNmSolce.Set_Appserver("localhost", puerto.ToString());
            return kNmSolce;
        }

        /// <summary>
        /// The login result is ignored. Conectar("") therefore returns a client whose login was
        /// refused, and the service session stores no user.
        /// </summary>
        private KNmSolce Conectar(string usuario = "admin")
        {
            var kNmSolce = Nuevo();
            object dataOut;
            string error;
            kNmSolce.ProgramLogin(new object[] { usuario, "clave" }, out dataOut, out error);
            return kNmSolce;
        }

        /// <summary>
        /// This works because the service runs in this process and writes each call to Console.Out.
        /// The finally block restores the previous writer even if the call throws.
        /// </summary>
        private static string Salida(Action llamada)
        {
            var anterior = Console.Out;
            var salida = new StringWriter();
            Console.SetOut(salida);
            try { llamada(); } finally { Console.SetOut(anterior); }
            return salida.ToString();
        }

        /// <summary>
        /// The new host starts with no sessions, so every user stored by the old one is gone.
        /// </summary>
        private void Reiniciar()
        {
            host.Abort();
            host = KNmSolceWCF.KNmSolceWCF.Abrir(puerto, new[] { "Clientes", "Empleados" });
        }

        [Fact]
        public void ConectaEIngresa()
        {
            var kNmSolce = Nuevo();
            object dataOut;
            string error;
            Assert.Equal(0, kNmSolce.ProgramLogin(new object[] { "admin", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "admin" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void IngresoRechazado()
        {
            var kNmSolce = Nuevo();
            object dataOut;
            string error;
            Assert.Equal(1, kNmSolce.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("Usuario vacio: ingrese un usuario", error);
        }

        [Fact]
        public void Generic()
        {
            object dataOut;
            Assert.Equal(2, Conectar().Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            // The service returns its own DateTime.Now, so a one-minute window on each side
            // absorbs the call time.
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas()
        {
            var kNmSolce = Conectar();
            Assert.Contains("ActualizarSalidas(KNM001)", Salida(() => kNmSolce.ActualizarSalidas("KNM001")));
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            object dataOut;
            Conectar().BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x", "A", "u1", out dataOut);
            Assert.Equal(new object[] { "P1", "P2" }, dataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "r1", "r2", "r3" }));
        }

        [Fact]
        public void AsignaEmpresa()
        {
            var kNmSolce = Conectar();
            // The service quotes string elements of an array, so { "E01", "Acme" } is logged as
            // ['E01','Acme'].
            Assert.Contains("AsignaEmpresa(['E01','Acme'])", Salida(() => kNmSolce.AsignaEmpresa(new object[] { "E01", "Acme" })));
        }

        [Fact]
        public void EjecutarSQL()
        {
            object dataOut;
            string error;
            Assert.Equal(2, Conectar().EjecutarSQL(new object[] { "SELECT 1", "SELECT 2" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", "SELECT 2" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void LeePorProveedor()
        {
            var kNmSolce = Conectar();
            object ownerData = "od";
            object parametros = new object[] { "p1", 7 };
            int recsOut;
            Assert.Equal("Clientes,Empleados", kNmSolce.AS_GetProviderNames());
            // AS_GetParams returns the provider name, a space and the owner data: "Clientes" + " "
            // + "od".
            Assert.Equal("Clientes od", kNmSolce.AS_GetParams("Clientes", ref ownerData));
            // AS_GetRecords returns the command text, a space and the params array: "SELECT *" + "
            // " + "['p1',7]". RecsOut is the params length, 2.
            Assert.Equal("SELECT * ['p1',7]", kNmSolce.AS_GetRecords("Clientes", -1, out recsOut, 0, "SELECT *", ref parametros, ref ownerData));
            Assert.Equal(2, recsOut);
            // Although the service leaves the params unchanged, the test expects KNmSolce to hand
            // back an empty string.
            Assert.Equal("", parametros);
            Assert.Equal("['d1','d2']", kNmSolce.AS_DataRequest("Clientes", new object[] { "d1", "d2" }));
            // A byte array is printed with BitConverter.ToString, so { 1, 2 } becomes "01-02",
            // followed by the request type 5.
            Assert.Equal("01-02 5", kNmSolce.AS_RowRequest("Clientes", new byte[] { 1, 2 }, 5, ref ownerData));
        }

        [Fact]
        public void EscribePorProveedor()
        {
            var kNmSolce = Conectar();
            object ownerData = null;
            object parametros = "px";
            int errorCount;
            // The service returns null and an error count of 0. The test expects the null to reach
            // the caller as DBNull.Value.
            Assert.Same(DBNull.Value, kNmSolce.AS_ApplyUpdates("Clientes", new byte[] { 9, 8 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            // The empty last field is the null owner data, which prints as an empty string.
            Assert.Contains("AS_Execute(Empleados, DELETE, px, )", Salida(() => kNmSolce.AS_Execute("Empleados", "DELETE", ref parametros, ref ownerData)));
        }

        [Fact]
        public void DBNullYNuloSeEnvianVacios()
        {
            var kNmSolce = Conectar();
            object dataOut;
            // A DBNull argument is expected to arrive as a one-element array holding "". The
            // service echoes that array and returns its length, 1.
            Assert.Equal(1, kNmSolce.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal("['']", kNmSolce.AS_DataRequest("Clientes", DBNull.Value));
            object parametros = DBNull.Value;
            object ownerData = null;
            int recsOut;
            // A null command text concatenates as nothing, leaving only the space, and DBNull
            // params arrive as [''], so RecsOut is 1.
            Assert.Equal(" ['']", kNmSolce.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parametros, ref ownerData));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void FallosDelServidorLleganComoCOMException()
        {
            var kNmSolce = Nuevo();
            // The first call is refused because the client never logged in. The second fails
            // because "Nada" is not one of the host's providers.
            Assert.Contains("debe ingresar primero", Assert.Throws<COMException>(() => kNmSolce.BuscarFechaServidor()).Message);
            Assert.Contains("proveedor no encontrado: Nada", Assert.Throws<COMException>(() => Conectar().AS_DataRequest("Nada", new object[] { "x" })).Message);
        }

        [Fact]
        public void ReconectaTrasReiniciarElServidor()
        {
            var sql = Conectar();
            var proveedor = Conectar();
            var generico = Conectar();
            Reiniciar();
            object dataOut;
            string error;
            Assert.Equal(2, sql.EjecutarSQL(new object[] { "S1", "S2" }, out dataOut, out error));
            Assert.Equal(new object[] { "S1", "S2" }, dataOut);
            object parametros = "p";
            object ownerData = null;
            int recsOut;
            // The single value "p" reaches the service wrapped as a one-element array, hence
            // ['p']. The call succeeds against the new host even though the old session is gone.
            Assert.Equal("Q ['p']", proveedor.AS_GetRecords("Clientes", -1, out recsOut, 0, "Q", ref parametros, ref ownerData));
            // Unlike the two calls above, Generic after a restart is expected to fail with the
            // inactivity-timeout message.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => generico.Generic(new object[] { "g" }, out dataOut)).Message);
        }

        [Fact]
        public void ReingresoRechazado()
        {
            var kNmSolce = Conectar("");
            Reiniciar();
            object dataOut;
            string error;
            // The refused empty-user login is expected to be repeated against the new host, and
            // its error text to come back as the COMException message.
            Assert.Equal("Usuario vacio: ingrese un usuario", Assert.Throws<COMException>(() => kNmSolce.EjecutarSQL(new object[] { "S1" }, out dataOut, out error)).Message);
        }

        [Fact]
        public void DisposeCierraLaConexion()
        {
            var kNmSolce = Conectar();
            kNmSolce.Dispose();
            // Once disposed, the client is expected to fail with COMException instead of reaching
            // the service.
            Assert.Throws<COMException>(() => kNmSolce.BuscarFechaServidor());
        }
    }
}
