/*
 * A retail customer that adds to Cliente a surname, addresses, an identity document, contacts, tax
 * data, a birth date and creation and change audit fields. It also holds accounts in external
 * systems and loyalty entries. It overrides how the customer is named and which address counts as
 * the main one.
 */
using System;
using System.Linq;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    public class ClienteRetail : Cliente
    {
        public string Apellido { get; set; }

        /// <summary>
        /// Nombre and Apellido joined by a space and trimmed: "Ana" with a null surname gives
        /// "Ana", and both null give an empty string.
        /// </summary>
        public string NombreApellido => (Nombre + " " + Apellido).Trim();

        /// <summary>
        /// Cliente.ToString reads FullNombre, so a retail customer prints as its name plus surname.
        /// </summary>
        public override string FullNombre => NombreApellido;

        /// <summary>
        /// This and the other two collections start empty on each new object, so they can be read
        /// without a null check unless someone sets them to null.
        /// </summary>
        public TrackableCollection<Direccion> Direcciones { get; set; } = new TrackableCollection<Direccion>();
        public string DocumentoIdentidad { get; set; }
        public long IDTipoDocIdentidad { get; set; }
        public TipoDocumentoIdentidad TipoDocIdentidad { get; set; }
        public string Telefono1 { get; set; }
        public string Celular { get; set; }
        public string Email { get; set; }
        public string EmpresaCliente { get; set; }
        public string NumeroRegistroImpositivo { get; set; }
        public CondicionIVA CondicionIVA { get; set; }
        public DateTime? FechaNacimiento { get; set; }
        public Sexo Sexo { get; set; }
        public Empresa Empresa { get; set; }
        public long IDCategoriaCliente { get; set; }
        public string NombreSucursal { get; set; }
        public int? LlamarCadaDias { get; set; }
        public string FBIDPropietario { get; set; }
        public string TWIDPropietario { get; set; }
        public DateTime Creacion { get; set; }
        public DateTime? Modificacion { get; set; }
        public long UsrCreacion { get; set; }
        public long? UsrModificacion { get; set; }
        public TrackableCollection<CuentaCliente> CuentasSistExterno { get; set; } = new TrackableCollection<CuentaCliente>();
        public TrackableCollection<FidelizacionCliente> Fidelizaciones { get; set; } = new TrackableCollection<FidelizacionCliente>();

        public override Direccion GetDireccion()
        {
            // The first address in Direcciones is the main one, and an empty or null collection
            // gives null.
            return Direcciones?.FirstOrDefault();
        }
    }
}
