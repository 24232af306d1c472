/*
 * Holds three arrays of expressions, each selecting a property of one entity type:
 * ClienteFinalRetail, ClienteMayorista or Empleado. Callers read them back through the properties,
 * which only the constructors set.
 */
using MileLio.Entities;
using System;
using System.Linq.Expressions;

namespace MileLio.Commons.UI.Controls
{
    public class ClienteSelectionIncludes
    {
        public Expression<Func<ClienteFinalRetail, object>>[] RetailIncludes { get; private set; }
        public Expression<Func<ClienteMayorista, object>>[] MayoristaIncludes { get; private set; }
        public Expression<Func<Empleado, object>>[] EmpleadoIncludes { get; private set; }

        /// <summary>
        /// Leaves all three arrays null, unlike the other constructor, so readers of an instance
        /// built this way must check for null.
        /// </summary>
        public ClienteSelectionIncludes()
        {

        }
        public ClienteSelectionIncludes(
            Expression<Func<ClienteFinalRetail, object>>[] retailIncludes,
            Expression<Func<ClienteMayorista, object>>[] mayoristaIncludes,
            Expression<Func<Empleado, object>>[] empleadoIncludes
            )
        {
            // Each null argument becomes an empty array, so after this constructor every property
            // is non-null and can be iterated without checks.
            if (retailIncludes != null)
                RetailIncludes = retailIncludes;
            else
                RetailIncludes = new Expression<Func<ClienteFinalRetail, object>>[] { };


            if (mayoristaIncludes != null)
                MayoristaIncludes = mayoristaIncludes;
            else
                MayoristaIncludes = new Expression<Func<ClienteMayorista, object>>[] { };

            if (empleadoIncludes != null)
                EmpleadoIncludes = empleadoIncludes;
            else
                EmpleadoIncludes = new Expression<Func<Empleado, object>>[] { };
        }
    }
}
