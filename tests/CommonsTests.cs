/*
 * Checks two helpers: writing an amount in uppercase Spanish words with the cents as NN/100, and
 * accepting or rejecting ID and tax numbers by their check digit.
 */
using MileLio.Commons.Utils;
using Xunit;

namespace MileLio.Tests
{
    public class CommonsTests
    {
        [Theory]
        [InlineData(1234.5, "MIL DOSCIENTOS TREINTA Y CUATRO CON 50/100")]
        [InlineData(21000, "VEINTIUN MIL CON 00/100")]
        [InlineData(100, "CIEN CON 00/100")]
        [InlineData(1000001.99, "UN MILLON UNO CON 99/100")]
        public void FromDecimalToText_EscribeElMontoDelCheque(double monto, string texto)
        {
            // The theory passes doubles because attributes cannot hold decimals. The cast keeps
            // cents such as .99 exactly.
            Assert.Equal(texto, StringUtils.FromDecimalToText((decimal)monto));
        }

        [Fact]
        public void NumerosDeRegistro_SeValidanPorDigitoVerificador()
        {
            Assert.True(NumRegImpositivoUtils.ValidarCI("1.234.567-2").IsValid);
            Assert.False(NumRegImpositivoUtils.ValidarCI("1.234.567-3").IsValid);
            Assert.True(NumRegImpositivoUtils.ValidarCUIT("20-12345678-6").IsValid);
            Assert.False(NumRegImpositivoUtils.ValidarCUIT("20-12345678-5").IsValid);
            // A four-digit RUT is rejected.
            Assert.False(NumRegImpositivoUtils.ValidarRUT("1234").IsValid);
        }
    }
}
