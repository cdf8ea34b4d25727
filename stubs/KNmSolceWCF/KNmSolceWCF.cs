// Stand-in: ocupa el lugar del servidor gateway de Kactus (KNmSolceWCF, el otro extremo de
// IProgramGatewayService), que no se puede tener aqui. Cada respuesta se calcula de la entrada de la llamada.
// Uso: mono KNmSolceWCF.exe PUERTO [PROVEEDOR ...]
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmSolceBD.ServiceReference;

namespace KNmSolceWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmSolceWCF : IProgramGatewayService
    {
        private static string[] proveedores = new string[0];
        private string usuario;
        private string empresa;
        private string salidas;

        public static ServiceHost Abrir(int puerto, string[] pProveedores)
        {
            proveedores = pProveedores;
            var host = new ServiceHost(typeof(KNmSolceWCF));
            host.AddServiceEndpoint(typeof(IProgramGatewayService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("KNmSolceWCF escuchando en net.tcp://localhost:" + args[0] + "/ proveedores: " + string.Join(",", args.Skip(1)));
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Texto(object valor)
        {
            if (valor is byte[] paquete)
                return BitConverter.ToString(paquete);
            var arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(",", arreglo.Select(e => e is string ? "'" + e + "'" : Texto(e))) + "]";
        }

        private void Llamada(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (usuario == null)
                throw new FaultException(operacion + ": debe ingresar primero con ProgramLogin");
        }

        private void Proveedor(string operacion, string ProviderName, params object[] argumentos)
        {
            Llamada(operacion, new object[] { ProviderName }.Concat(argumentos).ToArray());
            if (!proveedores.Contains(ProviderName))
                throw new FaultException(operacion + ": proveedor no encontrado: " + ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            var usuarioIN = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[0];
            if (usuarioIN == "")
            {
                pStError = "Usuario vacio: ingrese un usuario";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", (object)pDataIN);
            empresa = Texto(pDataIN);
            Console.WriteLine("empresa asignada: " + empresa);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
            salidas = pStCodProg;
            Console.WriteLine("salidas actualizadas: " + salidas);
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Proveedor("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return CommandText + " " + Texto(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor("AS_DataRequest", ProviderName, (object)Data);
            return Texto(Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Texto(Row) + " " + RequestType;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor("AS_GetParams", ProviderName, OwnerData);
            return ProviderName + " " + Texto(OwnerData);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
    }
}
