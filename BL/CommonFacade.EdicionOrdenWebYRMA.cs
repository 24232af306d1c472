using System;
using System.Globalization;
using System.Threading.Tasks;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.PresentationModelDefinitions.RMA;

namespace MileLio.Common.BL
{
    /// <summary>The calls of the web order's edit form and of the return screens.</summary>
    public partial class CommonFacade
    {
        #region Web order editing (OrdenWebEdit)

        /// <summary>
        /// Saves what the web order's edit form changes: dispatcher, observation and pickup branch.
        /// A dispatched or cancelled order is not changed, and the pickup branch stays once a
        /// delivery note or a reservation of the order goes to it.
        /// </summary>
        public void SaveOrdenWeb(OrdenWeb ordenWeb, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var estado = (OrdenWebEstado)ExigirOrdenWeb(ctx, ordenWeb.ID);
                if (estado == OrdenWebEstado.Despachada || estado == OrdenWebEstado.Cancelada)
                    throw new BusinessException($"La orden web {ordenWeb.ID} está {(estado == OrdenWebEstado.Despachada ? "despachada" : "cancelada")}: no se puede modificar.");

                object actual = ctx.Escalar("SELECT IDPickupBranch FROM OrdenWeb WHERE IDOrdenWeb = @id", new { id = ordenWeb.ID });
                long? retiroActual = actual == null ? (long?)null : Convert.ToInt64(actual);
                long? retiroNuevo = ordenWeb.PickupBranch?.ID;
                if (retiroActual != retiroNuevo)
                {
                    var asignadas = Convert.ToInt64(ctx.Escalar(@"SELECT (SELECT count(*) FROM Remito WHERE IDOrdenWeb = @id)
                        + (SELECT count(*) FROM OrdenWebLinea WHERE IDOrdenWeb = @id AND Reservado = 1)", new { id = ordenWeb.ID }));
                    if (asignadas > 0)
                        throw new BusinessException("La orden web ya tiene remitos o reservas hacia su sucursal de retiro: no se puede cambiar la sucursal de retiro.");
                }

                ctx.Ejecutar("UPDATE OrdenWeb SET Despachante = @despachante, Observation = @observacion, IDPickupBranch = @retiro WHERE IDOrdenWeb = @id",
                    new { despachante = ordenWeb.Despachante, observacion = ordenWeb.Observation, retiro = retiroNuevo, id = ordenWeb.ID });
            }
        }

        #endregion

        #region Returns (RMACrear, EditarRMA)

        /// <summary>
        /// Opens a return order by hand for the article and units brought in, with the failure
        /// described: for the customer, or without one for the session's branch (the technical
        /// service's own articles). It starts in the first state of stage 0; Data.Resultado is its ID.
        /// </summary>
        public async Task<ApiResponseRMA<ResponseRMA>> NewRma(EntityID<Cliente> cliente, EntityID<SKUEmpresa> skuEmpresa, int cantidad, string notaFalla, bool? esGarantia)
        {
            if (skuEmpresa == null)
                throw new BusinessException("Seleccione el artículo del RMA.");
            if (cantidad <= 0)
                throw new BusinessException("La cantidad del RMA debe ser mayor que cero.");
            if (string.IsNullOrWhiteSpace(notaFalla))
                throw new BusinessException("Describa la falla del artículo.");
            var sku = GetObjectByID<SKUEmpresa>(skuEmpresa.ID, null, true, x => x.SKU.Producto, x => x.SKU.Talle)
                ?? throw new BusinessException($"No existe el artículo {skuEmpresa.ID}.");
            Cliente datosCliente = null;
            if (cliente != null)
                datosCliente = GetObjectByID<Cliente>(cliente.ID, null, true) ?? throw new BusinessException($"No existe el cliente {cliente.ID}.");
            else if (Sucursal == null)
                throw new BusinessException("Un RMA sin cliente es de la sucursal de la sesión, y la sesión no tiene sucursal.");
            var retail = datosCliente as ClienteRetail;
            var mayorista = datosCliente as ClienteMayorista;
            var pedido = new
            {
                FechaRma = DateTime.Now,
                IdCliente = datosCliente?.ID,
                ClienteNombre = datosCliente?.FullNombre,
                ClienteCedula = retail?.DocumentoIdentidad ?? mayorista?.NumeroRegistroImpositivo,
                ClienteTelefono = retail?.Telefono1 ?? mayorista?.Telefono1,
                ClienteCelular = retail?.Celular,
                ClienteEmail = retail?.Email ?? mayorista?.Email,
                SucursalOrigen = Sucursal?.Nombre,
                SucursalOrigenCodigo = Sucursal == null ? null : Sucursal.DescripcionAbreviada ?? Sucursal.ID.ToString(CultureInfo.InvariantCulture),
                IdSkuEmpresa = sku.ID,
                ProdutoNombre = sku.SKU?.Producto?.Nombre,
                ProductoCodigo = sku.SKU?.Producto?.CodigoInterno,
                Presentacion = sku.SKU?.Talle?.Nombre ?? sku.SKU?.Nombre,
                Cantidad = cantidad,
                NotaFalla = notaFalla.Trim(),
                EsGarantia = esGarantia
            };
            var respuesta = await ApiRMA().Nueva(pedido).ConfigureAwait(false);
            Exigir(respuesta);
            return respuesta;
        }

        /// <summary>Moves the order to a state that is not final (a final one is given by FinalizarRma).</summary>
        public async Task CambiarEstadoRma(long idRma, long idEstado)
        {
            Exigir(await ApiRMA().CambiarEstado(idRma, idEstado).ConfigureAwait(false));
        }

        /// <summary>Records whether the repair is under warranty (null: not decided yet).</summary>
        public async Task SetGarantiaRma(long idRma, bool? esGarantia)
        {
            Exigir(await ApiRMA().SetGarantia(idRma, esGarantia).ConfigureAwait(false));
        }

        /// <summary>
        /// Adds a spare part to the repair: the article, its units and unit price (what the
        /// invoice to the customer charges); the order's budget is the sum of its parts, in the
        /// local currency.
        /// </summary>
        public async Task AgregarRepuestoRma(long idRma, EntityID<SKUEmpresa> skuEmpresa, double cantidad, decimal precioUnitario)
        {
            if (skuEmpresa == null)
                throw new BusinessException("Seleccione el artículo del repuesto.");
            if (cantidad <= 0)
                throw new BusinessException("La cantidad del repuesto debe ser mayor que cero.");
            if (precioUnitario < 0)
                throw new BusinessException("El precio del repuesto no puede ser negativo.");
            using (var ctx = AbrirContexto())
                if (ctx.Escalar("SELECT 1 FROM SKUEmpresa WHERE IDSKUEmpresa = @id", new { id = skuEmpresa.ID }) == null)
                    throw new BusinessException($"No existe el artículo {skuEmpresa.ID}.");
            var total = Math.Round((decimal)cantidad * precioUnitario, 2);
            Exigir(await ApiRMA().AgregarRepuesto(idRma, skuEmpresa.ID, cantidad, total, GetMonedaLocal()?.Simbolo).ConfigureAwait(false));
        }

        #endregion
    }
}
