using MileLio.Commons.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MileLio.Commons.UI.Util {
    /// <summary>
    /// Clase de ayuda para visibilidad.
    /// </summary>
    public static class VisibilityConvertersHelper {
        private const string SEPARATOR = ";";
        private const string USE_VISIBILITY_COLLAPSED = "Visibility";
        private const string USE_VISIBILITY_HIDDEN = "VisibilityH";

        #region Métodos Estáticos públicos

        /// <summary>
        /// Obtiene la lista de parametros solo de visibilidad, que pueden significar el tipo 
        /// de visibilidad cuando la condiciones sean falsas para el conversor <see cref="BoolToVisibilityConverter"/>.
        /// </summary>
        /// <param name="parameter">Se espera que el texto tenga el tipo de visibilidad y el separador es <see cref="SEPARATOR"></see></param>
        public static bool HasParameterVisibility(object parameter) {
            // Matching is exact and case-sensitive on whole entries, so "visibility" or "
            // Visibility" with a space is not recognised.
            List<string> parameters = GetParameters(parameter);
            if (parameters.Where(x => x == USE_VISIBILITY_COLLAPSED).Any()) {
                return true;
            }
            else if (parameters.Where(x => x == USE_VISIBILITY_HIDDEN).Any()) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Obtiene el tipo de visibilidad, que pueden significar el tipo de visibilidad cuando la condiciones sean falsas para el conversor 
        /// <see cref="BoolToVisibilityConverter"/>.
        /// </summary>
        /// <param name="parameter">Se espera que el texto tenga el tipo de visibilidad y el separador es <see cref="SEPARATOR"></see></param>
        public static Visibility GetVisibilityNotVisibleType(object parameter) {
            // Collapsed takes precedence when both markers appear; with neither marker the result
            // is Visible.
            if (HasParameterVisibility(parameter)) {
                List<string> parameters = GetParameters(parameter);
                if (parameters.Where(x => x == USE_VISIBILITY_COLLAPSED).Any()) {
                    return Visibility.Collapsed;
                }
                else if (parameters.Where(x => x == USE_VISIBILITY_HIDDEN).Any()) {
                    return Visibility.Hidden;
                }
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// Obtiene el parámetro útil descartando el tipo de Visibilidad, que pueden significar el tipo de visibilidad cuando la condiciones sean falsas para el conversor 
        /// <see cref="BoolToVisibilityConverter"/>.
        /// </summary>
        /// <param name="parameter">Se espera que el texto tenga el tipo de visibilidad y el separador es <see cref="SEPARATOR"></see></param>
        public static object GetParameter(object parameter) {
            if (parameter == null) {
                return null;
            }

            if (HasParameterVisibility(parameter)) {
                List<string> parameters = GetParameters(parameter);
                // remueve el caso de visibity
                parameters.Remove(USE_VISIBILITY_COLLAPSED);
                parameters.Remove(USE_VISIBILITY_HIDDEN);
                return parameters.FirstOrDefault();
            }
            else {
                return parameter;
            }
        }

        /// <summary>
        /// Obtiene el resto del parámetro descartando el parámetro útil para el conversor 
        /// <see cref="BoolToVisibilityConverter"/>.
        /// </summary>
        /// <param name="parameter">Se espera que el texto tenga el tipo de visibilidad y el separador es <see cref="SEPARATOR"></see></param>
        public static object GetParameterRest(object parameter) {
            if (parameter == null) {
                return null;
            }

            if (HasParameterVisibility(parameter)) {
                // If only markers are present the useful parameter is null, and nothing is
                // removed below.
                var soloParametroUtil = GetParameter(parameter);
                List<string> parameters = GetParameters(parameter);
                // remueve el parámetro útil
                parameters.Remove(soloParametroUtil?.ToString());
                return parameters.FirstOrDefault();
            }
            else {
                return parameter;
            }
        }
        #endregion

        #region Métodos Estáticos privados

        /// <summary>
        /// Obtiene la lista de parametros generales de texto separados por <see cref="SEPARATOR"></see>
        /// </summary>
        /// <param name="parameter">Se espera que el texto tenga los parámetros separados por <see cref="SEPARATOR"/></param>
        private static List<string> GetParameters(object parameter) {
            if (parameter == null) {
                return new List<string>();
            }
            
            var _parameters = new List<string>();

            // Empty entries are dropped, so "A;;B;" yields A and B; entries are not trimmed.
            string[] split = parameter.ToString().Split(new string[] { SEPARATOR }, System.StringSplitOptions.RemoveEmptyEntries);
            _parameters.AddRange(split);

            return _parameters;
        }
        #endregion
    }
}
