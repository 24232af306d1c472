namespace MileLio.Entities
{
    /// <summary>A security role: it grants functions to the users who hold it (see UsuarioRol and RolFuncion in the schema).</summary>
    public class Rol : STEntity
    {
    }
}
