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
        private readonly int puerto;
        private ServiceHost host;

        public KNmSolceTests()
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KNmSolceWCF.KNmSolceWCF.Abrir(puerto, new[] { "Clientes", "Empleados" });
        }

        public void Dispose()
        {
            host.Abort();
        }

        private KNmSolce Conectar(string usuario = "admin")
        {
            var kNmSolce = new KNmSolce();
            kNmSolce.Set_Appserver("localhost", puerto.ToString());
            object dataOut;
            string error;
            kNmSolce.ProgramLogin(new object[] { usuario, "clave" }, out dataOut, out error);
            return kNmSolce;
        }

        private void Reiniciar()
        {
            host.Abort();
            host = KNmSolceWCF.KNmSolceWCF.Abrir(puerto, new[] { "Clientes", "Empleados" });
        }

        [Fact]
        public void ConectaEIngresa()
        {
            var kNmSolce = new KNmSolce();
            kNmSolce.Set_Appserver("localhost", puerto.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, kNmSolce.ProgramLogin(new object[] { "admin", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "admin" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void IngresoRechazado()
        {
            var kNmSolce = new KNmSolce();
            kNmSolce.Set_Appserver("localhost", puerto.ToString());
            object dataOut;
            string error;
            Assert.Equal(1, kNmSolce.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("Usuario vacio: ingrese un usuario", error);
        }
    }
}
