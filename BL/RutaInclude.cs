using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MileLio.Commons.Exceptions;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Turns an include expression such as <c>x =&gt; x.Depositos[0].UbicacionDefault</c>,
    /// <c>x =&gt; x.EmpleadosFijos.First().TipoEmpleado</c> or
    /// <c>x =&gt; x.SKUs.Select(s =&gt; s.SKUEmpresa)</c> into the names of the properties it walks.
    /// An index or First() on a list stands for every element of it.
    /// </summary>
    internal static class RutaInclude
    {
        public static string[] Obtener(LambdaExpression expresion)
        {
            var ruta = new List<string>();
            Recorrer(expresion.Body, ruta);
            return ruta.ToArray();
        }

        private static void Recorrer(Expression e, List<string> ruta)
        {
            switch (e)
            {
                case ParameterExpression _:
                    return;
                case UnaryExpression u when u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.TypeAs:
                    Recorrer(u.Operand, ruta);
                    return;
                case MemberExpression m when m.Expression != null:
                    Recorrer(m.Expression, ruta);
                    ruta.Add(m.Member.Name);
                    return;
                case MethodCallExpression c when c.Object != null && c.Method.Name == "get_Item":
                    Recorrer(c.Object, ruta);
                    return;
                case MethodCallExpression c when c.Object == null && c.Arguments.Count > 0:
                    Recorrer(c.Arguments[0], ruta);
                    if (c.Arguments.Count > 1 && QuitarQuote(c.Arguments[1]) is LambdaExpression l
                        && (c.Method.Name == "Select" || c.Method.Name == "SelectMany"))
                        Recorrer(l.Body, ruta);
                    return;
            }
            throw new ErrorDeProgramacionException($"La expresión {e} no es una ruta de propiedades para cargar.");
        }

        private static Expression QuitarQuote(Expression e)
        {
            return e is UnaryExpression u && u.NodeType == ExpressionType.Quote ? u.Operand : e;
        }
    }
}
