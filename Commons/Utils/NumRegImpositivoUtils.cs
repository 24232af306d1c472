using System.Linq;

namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Edit masks and check-digit validation of tax numbers (RUT of Uruguay, CUIT of Argentina,
    /// RUC of Paraguay) and of the Uruguayan identity card. Blanks, dots and dashes are ignored.
    /// </summary>
    public static class NumRegImpositivoUtils
    {
        public const string RUT_MASK = @"\d{12}";
        public const string CUIT_MASK = @"\d{2}-\d{8}-\d";
        public const string RUT_PY_MASK = @"\d{1,8}-\d";

        /// <summary>
        /// 12 digits; the last is the check digit, modulo 11 with weights 4,3,2,9,8,7,6,5,4,3,2.
        /// </summary>
        public static NumRegImpositivoResult ValidarRUT(string numero)
        {
            string digitos = StringUtils.QuitSpaces_Dots_Dash(numero ?? string.Empty);
            if (digitos.Length != 12 || !StringUtils.IsDigitsOnly(digitos))
                return Invalido("El RUT debe tener 12 dígitos.");
            int? verificador = DigitoModulo11(digitos.Substring(0, 11), new[] { 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 });
            return Verificar(verificador, digitos[11], "del RUT");
        }

        /// <summary>
        /// 11 digits; the last is the check digit, modulo 11 with weights 5,4,3,2,7,6,5,4,3,2.
        /// </summary>
        public static NumRegImpositivoResult ValidarCUIT(string numero)
        {
            string digitos = StringUtils.QuitSpaces_Dots_Dash(numero ?? string.Empty);
            if (digitos.Length != 11 || !StringUtils.IsDigitsOnly(digitos))
                return Invalido("El CUIT debe tener 11 dígitos.");
            int? verificador = DigitoModulo11(digitos.Substring(0, 10), new[] { 5, 4, 3, 2, 7, 6, 5, 4, 3, 2 });
            return Verificar(verificador, digitos[10], "del CUIT");
        }

        /// <summary>
        /// Base number followed by its check digit: modulo 11 with weights 2, 3, ... from the right.
        /// </summary>
        public static NumRegImpositivoResult ValidarRUT_PY(string numero)
        {
            string digitos = StringUtils.QuitSpaces_Dots_Dash(numero ?? string.Empty);
            if (digitos.Length < 2 || digitos.Length > 9 || !StringUtils.IsDigitsOnly(digitos))
                return Invalido("El RUC debe tener de 1 a 8 dígitos y el dígito verificador.");
            string cuerpo = digitos.Substring(0, digitos.Length - 1);
            int suma = 0;
            int peso = 2;
            for (int i = cuerpo.Length - 1; i >= 0; i--)
            {
                suma += (cuerpo[i] - '0') * peso;
                peso = peso == 11 ? 2 : peso + 1;
            }
            int resto = suma % 11;
            int verificador = resto > 1 ? 11 - resto : 0;
            return Verificar(verificador, digitos[digitos.Length - 1], "del RUC");
        }

        /// <summary>
        /// Up to 7 digits and the check digit: (10 - sum % 10) % 10 with weights 2,9,8,7,6,3,4.
        /// </summary>
        public static NumRegImpositivoResult ValidarCI(string numero)
        {
            string digitos = StringUtils.QuitSpaces_Dots_Dash(numero ?? string.Empty);
            if (digitos.Length < 2 || digitos.Length > 8 || !StringUtils.IsDigitsOnly(digitos))
                return Invalido("La cédula debe tener hasta 7 dígitos y el dígito verificador.");
            string cuerpo = digitos.Substring(0, digitos.Length - 1).PadLeft(7, '0');
            int[] pesos = { 2, 9, 8, 7, 6, 3, 4 };
            int suma = cuerpo.Select((c, i) => (c - '0') * pesos[i]).Sum();
            int verificador = (10 - suma % 10) % 10;
            return Verificar(verificador, digitos[digitos.Length - 1], "de la cédula");
        }

        private static int? DigitoModulo11(string cuerpo, int[] pesos)
        {
            int suma = cuerpo.Select((c, i) => (c - '0') * pesos[i]).Sum();
            int digito = 11 - suma % 11;
            if (digito == 11)
                return 0;
            if (digito == 10)
                return null;
            return digito;
        }

        private static NumRegImpositivoResult Verificar(int? esperado, char digito, string nombre)
        {
            if (esperado == null || esperado.Value != digito - '0')
                return Invalido(string.Format("El dígito verificador {0} no es correcto.", nombre));
            return new NumRegImpositivoResult(true, null);
        }

        private static NumRegImpositivoResult Invalido(string mensaje)
        {
            return new NumRegImpositivoResult(false, mensaje);
        }
    }
}
