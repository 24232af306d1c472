/*
 * Declares three values, SinDefinir first, so default(Sexo) is SinDefinir.
 */
namespace MileLio.Commons.Utils
{
    public enum Sexo
    {
        SinDefinir,
        Masculino,
        Femenino
    }
}
