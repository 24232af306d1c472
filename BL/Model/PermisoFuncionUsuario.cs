namespace MileLio.Common.BL.Model
{
    /// <summary>
    /// A function (FuncionesSeguridadCodes) that a user may perform, through one of the user's
    /// roles, over a scope: the entity of type TipoAmbito (Deposito, Sucursal, Empresa,
    /// GrupoComercial) with ID IDAmbito and all that hangs from it; everywhere when TipoAmbito is null.
    /// </summary>
    public class PermisoFuncionUsuario
    {
        public string CodigoFuncion { get; set; }

        public long IDRol { get; set; }

        public string TipoAmbito { get; set; }

        public long? IDAmbito { get; set; }
    }
}
