using System;
using System.Linq;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using Xunit;

namespace MileLio.Tests
{
    public class CommonsTests
    {
        private class Entidad : ISTEntity
        {
            public long ID { get; set; }
            public void StartNulleableTracking() { }
            public void StopNulleableTracking() { }
        }

        [Fact]
        public void EntityID_EsIgualPorID()
        {
            Assert.Equal(new EntityID<Entidad>(7), new EntityID<Entidad>(7));
            Assert.True(new EntityID<Entidad>(7) == new EntityID<Entidad>(7));
            Assert.True(new EntityID<Entidad>(7) != new EntityID<Entidad>(8));
            Assert.False(new EntityID<Entidad>(7) == null);
            Assert.Single(new[] { new EntityID<Entidad>(3), new EntityID<Entidad>(3) }.Distinct());
        }

        [Fact]
        public void GetEntityID_EsNullSinEntidad_YEntidadNuevaTieneID0()
        {
            Entidad ninguna = null;
            Assert.Null(ninguna.GetEntityID());
            Assert.Equal(5, new Entidad { ID = 5 }.GetEntityID().ID);
            Assert.True(new Entidad().IsNewEntity());
            Assert.False(new Entidad { ID = 5 }.IsNewEntity());
        }

        [Theory]
        [InlineData(1234.5, "MIL DOSCIENTOS TREINTA Y CUATRO CON 50/100")]
        [InlineData(21000, "VEINTIUN MIL CON 00/100")]
        [InlineData(100, "CIEN CON 00/100")]
        [InlineData(1000001.99, "UN MILLON UNO CON 99/100")]
        public void FromDecimalToText_EscribeElMontoDelCheque(double monto, string texto)
        {
            Assert.Equal(texto, StringUtils.FromDecimalToText((decimal)monto));
        }

        [Fact]
        public void NumerosDeRegistro_SeValidanPorDigitoVerificador()
        {
            Assert.True(NumRegImpositivoUtils.ValidarCI("1.234.567-2").IsValid);
            Assert.False(NumRegImpositivoUtils.ValidarCI("1.234.567-3").IsValid);
            Assert.True(NumRegImpositivoUtils.ValidarCUIT("20-12345678-6").IsValid);
            Assert.False(NumRegImpositivoUtils.ValidarCUIT("20-12345678-5").IsValid);
            Assert.False(NumRegImpositivoUtils.ValidarRUT("1234").IsValid);
        }

        [Fact]
        public void FiltroHasta_IncluyeTodoElDia()
        {
            DateTime? hasta = new DateTime(2024, 3, 10, 9, 30, 0);
            Assert.Equal(new DateTime(2024, 3, 10), ((DateTime?)hasta).GetDateFloorOrNull());
            Assert.Equal(new DateTime(2024, 3, 11).AddTicks(-1), hasta.GetDateCeilingOrNull());
            Assert.Equal(DateTime.MaxValue, ((DateTime?)null).GetDateCeilingOrMaxDate());
        }

        [Fact]
        public void TextosYMascaras_QueMuestranLasPantallas()
        {
            Assert.Equal("Puntos", EntitiesFields.Property_Puntos);
            Assert.Equal("Interno", Enums.TipoRemito_INTERNO);
            Assert.Equal("#,##0.##", StringUtils.GetShortDecimalMask(2));
            Assert.Equal("#,##0", StringUtils.GetShortDecimalMask(0));
        }
    }
}
