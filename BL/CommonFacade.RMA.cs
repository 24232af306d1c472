using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.PresentationModelDefinitions.RMA;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The returns (RMA) screens (src/RMA). The return orders and their states are kept by the
    /// returns service (see ClienteApiRMA) at the address of the parameter URL_API_RMA; this side
    /// sends it what it knows (the received delivery note an order opens from) and does the
    /// local part of closing one: the write-off delivery note of the spare parts and the invoice
    /// to the customer. The settings are the rows of Parametros_RMA that ParametrosRMA writes.
    /// </summary>
    public partial class CommonFacade
    {
        private static readonly EstadoRemito[] EstadosRemitoRecibido =
        {
            EstadoRemito.TRANSFERIDO, EstadoRemito.TRANSFERIDO_CON_DIFERENCIAS, EstadoRemito.DIFERENCIAS, EstadoRemito.RESUELTO,
            EstadoRemito.RecepcionCompleta, EstadoRemito.RecepcionConDiferencias, EstadoRemito.ConDiferenciasResueltas, EstadoRemito.Resuelta
        };

        private ClienteApiRMA ApiRMA()
        {
            return new ClienteApiRMA(ValorParametroSesion(ParametrosCodes.URL_API_RMA));
        }

        private static T Exigir<T>(ApiResponseRMA<T> respuesta)
        {
            if (!respuesta.Success)
                throw new BusinessException(string.IsNullOrWhiteSpace(respuesta.Message) ? "El servicio de RMA rechazó la operación." : respuesta.Message);
            return respuesta.Data;
        }

        #region Parameters

        /// <summary>
        /// The returns settings (Parametros_RMA): technical service branch, invoicing point of sale
        /// and document type, and the layouts of the label and of the order; 0 for what is not set.
        /// </summary>
        public ParametrosRMASelectionData GetParametrosRMA(QueryHelper queryHelper = null)
        {
            var valores = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            using (var ctx = AbrirContexto(queryHelper))
            using (var cmd = ctx.Comando("SELECT Nombre_Parametro, Valor_Parametro FROM Parametros_RMA"))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                    if (!r.IsDBNull(1) && long.TryParse(Convert.ToString(r.GetValue(1), CultureInfo.InvariantCulture).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var valor))
                        valores[r.GetString(0)] = valor;
            long Valor(string nombre) => valores.TryGetValue(nombre, out var v) ? v : 0;
            return new ParametrosRMASelectionData
            {
                IDSucursalServicioTecnico = new EntityID<Sucursal>(Valor("SUCURSAL_SERVICIO_TECNICO_DEFAULT")),
                IDPosFacturacion = new EntityID<POS>(Valor("POS_SUCURSAL_FACTURACION")),
                IDTipoDocFacturacion = Valor("ID_TIPO_DOCUMENTO_DEFAULT"),
                IDReporteRMA = Valor("ID_REPORTE_RMA_DEFAULT"),
                IDReporteEtiqueta = Valor("ID_REPORTE_ETIQUETAS")
            };
        }

        /// <summary>The points of sale of the branch, by number.</summary>
        public List<PosSelectionData> SearchPOS(EntityID<Sucursal> sucursal, QueryHelper queryHelper = null)
        {
            if (sucursal == null)
                return new List<PosSelectionData>();
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<PosSelectionData>(ctx, @"SELECT IDPOS AS ID, coalesce(Nombre, 'POS ' || Numero) AS Nombre
                    FROM POS WHERE IDSucursal = @id ORDER BY Numero, IDPOS", new { id = sucursal.ID });
        }

        #endregion

        #region Orders

        /// <summary>The orders whose state is of the stage (EstadoMadre; -1 for all) made in the period.</summary>
        public async Task<ApiResponseRMA<List<RMASelection>>> GetRmasByEstado(long estadoMadre, DateTime? desde, DateTime? hasta)
        {
            var respuesta = await ApiRMA().GetRmas(estadoMadre, desde, hasta).ConfigureAwait(false);
            Exigir(respuesta);
            return respuesta;
        }

        /// <summary>How many orders of the period are in each stage; the answer is given as the service sends it.</summary>
        public Task<ApiResponseRMA<List<RmaResumenEstado>>> RMAResumeState(DateTime? desde, DateTime? hasta)
        {
            return ApiRMA().GetResumen(desde, hasta);
        }

        public async Task<ApiResponseRMA<RmaById>> GetRmasByID(long idRma)
        {
            var respuesta = await ApiRMA().GetRma(idRma).ConfigureAwait(false);
            Exigir(respuesta);
            return respuesta;
        }

        public async Task DeleteRMA(long idRma)
        {
            Exigir(await ApiRMA().DeleteRma(idRma).ConfigureAwait(false));
        }

        /// <summary>
        /// Opens a return order for each article received on the delivery note (one that reached
        /// its destination): the customer of the note, or else its origin branch, with the
        /// article and the units received.
        /// </summary>
        public async Task<ApiResponseRMA<ResponseRMA>> NewRmaByRemitoId(long idRemito)
        {
            var remito = GetObjectByID<Remito>(idRemito, null, true, x => x.Lineas[0].SKUEmpresa.SKU.Producto, x => x.Lineas[0].SKUEmpresa.SKU.Talle,
                x => x.DepositoOrigen.Sucursal, x => x.Cliente)
                ?? throw new BusinessException($"No existe el remito {idRemito}.");
            if (!EstadosRemitoRecibido.Contains(remito.EstadoRemito))
                throw new BusinessException($"El remito {idRemito} no fue recibido ({remito.EstadoRemito}): solo se abre un RMA de un remito recibido.");
            var lineas = (remito.Lineas ?? new TrackableCollection<RemitoLinea>()).Where(l => l.CantidadRecibida > 0).ToList();
            if (!lineas.Any())
                throw new BusinessException($"El remito {idRemito} no tiene artículos recibidos.");
            var sucursal = remito.DepositoOrigen?.Sucursal;
            var retail = remito.Cliente as ClienteRetail;
            var mayorista = remito.Cliente as ClienteMayorista;
            var pedido = new
            {
                IdRemito = remito.ID,
                Fecha = DateTime.Now,
                IdCliente = remito.Cliente?.ID,
                ClienteNombre = remito.Cliente?.FullNombre,
                ClienteCedula = retail?.DocumentoIdentidad ?? mayorista?.NumeroRegistroImpositivo,
                ClienteTelefono = retail?.Telefono1 ?? mayorista?.Telefono1,
                ClienteCelular = retail?.Celular,
                ClienteEmail = retail?.Email ?? mayorista?.Email,
                SucursalOrigen = sucursal?.Nombre,
                SucursalOrigenCodigo = sucursal?.DescripcionAbreviada ?? sucursal?.ID.ToString(CultureInfo.InvariantCulture),
                Lineas = lineas.Select(l => new
                {
                    IdSkuEmpresa = l.IDSKUEmpresa,
                    ProductoNombre = l.SKUEmpresa?.SKU?.Producto?.Nombre,
                    ProductoCodigo = l.SKUEmpresa?.SKU?.Producto?.CodigoInterno,
                    Presentacion = l.SKUEmpresa?.SKU?.Talle?.Nombre ?? l.SKUEmpresa?.SKU?.Nombre,
                    Cantidad = (int)Math.Round(l.CantidadRecibida)
                }).ToList()
            };
            var respuesta = await ApiRMA().NuevaDesdeRemito(pedido).ConfigureAwait(false);
            Exigir(respuesta);
            return respuesta;
        }

        /// <summary>
        /// Closes the order in a final state, with the observations and date of the closing.
        /// </summary>
        public async Task FinalizarRma(long idRma, long idEstado, string observaciones, DateTime fecha)
        {
            var api = ApiRMA();
            var finales = Exigir(await api.GetEstados(true).ConfigureAwait(false)) ?? new List<RmaEstado>();
            if (!finales.Any(x => x.IdEstado == idEstado && x.EsFinal))
                throw new BusinessException("Se debe seleccionar un estado final");
            Exigir(await api.Finalizar(idRma, idEstado, observaciones, fecha).ConfigureAwait(false));
        }

        /// <summary>
        /// Writes off from the technical service branch's sales warehouse the spare parts of the
        /// order that count stock, on a confirmed delivery note that the order keeps (only once:
        /// an order whose note exists is only linked to it again). A failure (no parts, no branch
        /// set, a note the service already has) comes back unsuccessful, with the reason.
        /// </summary>
        public async Task<ApiResponseRMA<ResponseRMA>> MoverSrockRma(long idRma)
        {
            var api = ApiRMA();
            var rma = Exigir(await api.GetRma(idRma).ConfigureAwait(false));
            var repuestos = (rma.RmaSkuRepuesto ?? new List<RmaSkuRepuesto>()).Where(x => x.Cantidad > 0).ToList();
            var parametros = GetParametrosRMA();
            if (parametros.IDSucursalServicioTecnico.ID == 0)
                return Fallo("No está configurada la sucursal de servicio técnico (Parámetros RMA).");
            long idRemito = 0;
            using (var ctx = AbrirContexto())
            {
                var deposito = ctx.Escalar("SELECT IDDepositoVentas FROM Sucursal WHERE IDSucursal = @id", new { id = parametros.IDSucursalServicioTecnico.ID });
                if (deposito == null)
                    return Fallo("La sucursal de servicio técnico no tiene depósito de ventas.");
                var idDeposito = Convert.ToInt64(deposito, CultureInfo.InvariantCulture);
                var f = new FiltroSql();
                var cuentanStock = new HashSet<long>(IDsDe(ctx, $@"SELECT se.IDSKUEmpresa FROM SKUEmpresa se JOIN SKU s ON s.IDSKU = se.IDSKU
                    WHERE s.ContabilizaStock = 1 AND se.IDSKUEmpresa IN ({f.Lista(repuestos.Select(x => x.IdSkuEmpresa))})", f.Parametros));
                repuestos = repuestos.Where(x => cuentanStock.Contains(x.IdSkuEmpresa)).ToList();
                if (!repuestos.Any())
                    return Fallo($"El RMA {idRma} no tiene repuestos que muevan stock.");
                var anterior = ctx.Escalar("SELECT IDRemito FROM Remito WHERE IDRma = @idRma", new { idRma });
                if (anterior != null)
                    idRemito = Convert.ToInt64(anterior, CultureInfo.InvariantCulture);
                else
                {
                    ctx.EnTransaccion(() =>
                    {
                        var ahora = DateTime.Now;
                        ctx.Ejecutar(@"INSERT INTO Remito (Descripcion, EstadoRemito, IDEmpresa, IDSucursal, IDDepositoOrigen, FechaDocumento, FechaConfirmacion, IDUsuarioConfirmacion, IDRma)
                            VALUES (@descripcion, @estado, (SELECT IDEmpresa FROM Sucursal WHERE IDSucursal = @sucursal), @sucursal, @deposito, @ahora, @ahora, @usuario, @idRma)",
                            new { idRma, descripcion = $"Baja de stock RMA {idRma}", estado = EstadoRemito.CONFIRMADO, sucursal = parametros.IDSucursalServicioTecnico.ID, deposito = idDeposito, ahora, usuario = ctx.Usuario?.ID });
                        idRemito = (long)ctx.Escalar("SELECT last_insert_rowid()");
                        var ubicacion = UbicacionDefault(ctx, idDeposito);
                        foreach (var repuesto in repuestos)
                        {
                            var precio = repuesto.Cantidad == 0 ? 0m : repuesto.PrecioTotal / (decimal)repuesto.Cantidad;
                            ctx.Ejecutar(@"INSERT INTO RemitoLinea (IDRemito, IDSKUEmpresa, PrecioUnitario, CantidadEnviar, CantidadEnviada)
                                VALUES (@idRemito, @sku, @precio, @cantidad, @cantidad)", new { idRemito, sku = repuesto.IdSkuEmpresa, precio, cantidad = repuesto.Cantidad });
                            RegistrarMovimiento(ctx, repuesto.IdSkuEmpresa, idDeposito, ubicacion,
                                -repuesto.Cantidad, TipoMovimientoStock.SalidaRemito, idRemito, comentarios: $"RMA {idRma}");
                        }
                    });
                }
            }
            var respuesta = await api.AsociarRemitoBaja(idRma, idRemito).ConfigureAwait(false);
            if (respuesta.Success)
                respuesta.Data = new ResponseRMA { Resultado = idRemito.ToString(CultureInfo.InvariantCulture) };
            return respuesta;
        }

        private static ApiResponseRMA<ResponseRMA> Fallo(string mensaje)
        {
            return new ApiResponseRMA<ResponseRMA> { Success = false, Message = mensaje };
        }

        /// <summary>
        /// The invoice of the repair, not saved yet, for the billing screen: of the document type,
        /// at the invoicing point of sale of the settings, to the order's customer, with a line per
        /// spare part at its price. An order without a customer, under warranty or not yet said to be
        /// under warranty or not is not invoiced.
        /// </summary>
        public async Task<Factura> CreateFacturaRMA(long idRma, string observaciones, long idTipoDocumento)
        {
            var rma = Exigir(await ApiRMA().GetRma(idRma).ConfigureAwait(false));
            if (!rma.IdCliente.HasValue)
                throw new BusinessException($"El RMA {idRma} no tiene cliente a quien facturar.");
            if (!rma.EsGarantia.HasValue)
                throw new BusinessException("Defina previamente si está la reparación está en Garantía o no.");
            if (rma.EsGarantia == true)
                throw new BusinessException($"El RMA {idRma} está en garantía: no se factura.");
            var repuestos = (rma.RmaSkuRepuesto ?? new List<RmaSkuRepuesto>()).Where(x => x.Cantidad > 0).ToList();
            if (!repuestos.Any())
                throw new BusinessException($"El RMA {idRma} no tiene repuestos a facturar.");
            var tipo = GetObjectByID<TipoDocumento>(idTipoDocumento) ?? throw new BusinessException($"No existe el tipo de documento {idTipoDocumento}.");
            if (tipo.Tipo != TipoDoc.Factura || tipo.EsDevolucion)
                throw new BusinessException($"El tipo de documento {tipo.Nombre} no es de facturación.");
            var parametros = GetParametrosRMA();
            var pos = parametros.IDPosFacturacion.ID == 0 ? null : GetObjectByID<POS>(parametros.IDPosFacturacion.ID, null, false, x => x.Sucursal);
            if (pos == null)
                throw new BusinessException("No está configurado el POS de facturación (Parámetros RMA).");
            var cliente = GetObjectByID<Cliente>(rma.IdCliente.Value) ?? throw new BusinessException($"No existe el cliente {rma.IdCliente} del RMA.");
            var f = new FiltroSql();
            var skus = GetObjects<SKUEmpresa>($"IDSKUEmpresa IN ({f.Lista(repuestos.Select(x => x.IdSkuEmpresa))})", f.Parametros, null, false, true, x => x.SKU.Producto)
                .ToDictionary(x => x.ID);
            var factura = new Factura
            {
                TipoDocumento = tipo,
                POS = pos,
                Sucursal = pos.Sucursal,
                Cliente = cliente,
                Moneda = Empresa != null ? GetMonedaLocal() : null,
                Fecha = DateTime.Now,
                Observaciones = $"RMA {idRma}" + (string.IsNullOrWhiteSpace(observaciones) ? "" : ": " + observaciones.Trim())
            };
            foreach (var repuesto in repuestos)
            {
                if (!skus.TryGetValue(repuesto.IdSkuEmpresa, out var sku))
                    throw new BusinessException($"No existe el artículo {repuesto.IdSkuEmpresa} del RMA.");
                factura.Lineas.Add(new FacturaLinea
                {
                    SKUEmpresa = sku,
                    Cantidad = repuesto.Cantidad,
                    PrecioUnitario = Math.Round(repuesto.PrecioTotal / (decimal)repuesto.Cantidad, 2),
                    TextoLinea = sku.SKU?.Producto?.Nombre
                });
            }
            return factura;
        }

        /// <summary>Records on the order the invoice (saved) that charged the repair.</summary>
        public async Task AsociarFacturaFinalRMA(long idRma, long idFactura)
        {
            using (var ctx = AbrirContexto())
                if (ctx.Escalar("SELECT 1 FROM Factura WHERE IDFactura = @id", new { id = idFactura }) == null)
                    throw new BusinessException($"No existe la factura {idFactura}.");
            Exigir(await ApiRMA().AsociarFactura(idRma, idFactura).ConfigureAwait(false));
        }

        #endregion

        #region States

        /// <summary>The states of the orders (only the final ones with <paramref name="soloFinales"/>).</summary>
        public async Task<ApiResponseRMA<List<RmaEstado>>> GetEstadosRma(bool soloFinales = false)
        {
            var respuesta = await ApiRMA().GetEstados(soloFinales).ConfigureAwait(false);
            Exigir(respuesta);
            return respuesta;
        }

        /// <summary>
        /// Creates a state (<paramref name="idEstado"/> -1) or changes the one of that ID: its
        /// stage (0 to 5), progress (0 to 100), whether it is final, colour and name (required).
        /// </summary>
        public async Task NuevoEstadoRma(int estadoMadre, int ptajeProceso, bool esFinal, string color, string nombre, long idEstado)
        {
            if (string.IsNullOrWhiteSpace(nombre))
                throw new BusinessException("El estado debe tener nombre.");
            if (estadoMadre < 0 || estadoMadre > 5)
                throw new BusinessException("La etapa del estado va de 0 a 5.");
            if (ptajeProceso < 0 || ptajeProceso > 100)
                throw new BusinessException("El porcentaje del proceso va de 0 a 100.");
            var estado = new RmaEstado { IdEstado = idEstado, Id = idEstado, EstadoMadre = estadoMadre, PtajeProceso = ptajeProceso, EsFinal = esFinal, Color = color, Nombre = nombre.Trim() };
            Exigir(await ApiRMA().GuardarEstado(estado).ConfigureAwait(false));
        }

        #endregion
    }
}
