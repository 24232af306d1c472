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

namespace MileLio.Common.BL
{
    /// <summary>
    /// The customer screens (src/Clientes, src/Ediciones, the customer picker of src/Controls):
    /// wholesale and retail customers and employees (one Cliente table, told apart by
    /// Discriminador), their loyalty cards and point moves, their subjects and the discount
    /// coupons mailed to them.
    /// </summary>
    public partial class CommonFacade
    {
        #region Wholesale customers

        /// <summary>The next accounting number of a wholesale customer: the highest numeric one plus one.</summary>
        public string GetNextNumeroClienteContabilidad(QueryHelper queryHelper = null)
        {
            return SiguienteNumeroCliente("NroClienteContabilidad", queryHelper);
        }

        /// <summary>The next code of a wholesale customer: the highest numeric one plus one.</summary>
        public string GetNextNumeroClienteMayorista(QueryHelper queryHelper = null)
        {
            return SiguienteNumeroCliente("Codigo", queryHelper);
        }

        private string SiguienteNumeroCliente(string columna, QueryHelper queryHelper)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var maximo = ctx.Escalar($@"SELECT max(CAST([{columna}] AS INTEGER)) FROM Cliente
                    WHERE Discriminador = 'ClienteMayorista' AND trim([{columna}]) <> '' AND trim([{columna}]) NOT GLOB '*[^0-9]*'");
                return ((maximo == null ? 0L : Convert.ToInt64(maximo, CultureInfo.InvariantCulture)) + 1).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Saves the wholesale customer with its company data (addresses), in the session's
        /// company when it has none. The name is required and the code, when given, must not be
        /// another live wholesale customer's.
        /// </summary>
        public void SaveClienteMayorista(ClienteMayorista cliente, QueryHelper queryHelper = null)
        {
            if (cliente == null)
                throw new ErrorDeProgramacionException("No hay cliente para guardar.");
            if (string.IsNullOrWhiteSpace(cliente.Nombre))
                throw new BusinessException("El nombre del cliente es obligatorio.");
            using (var ctx = AbrirContexto(queryHelper))
                ctx.EnTransaccion(() =>
                {
                    if (!string.IsNullOrWhiteSpace(cliente.Codigo))
                    {
                        cliente.Codigo = cliente.Codigo.Trim();
                        var otro = ctx.Escalar(@"SELECT Nombre FROM Cliente WHERE Discriminador = 'ClienteMayorista' AND Borrado = 0
                            AND Codigo = @codigo COLLATE NOCASE AND IDCliente <> @id", new { codigo = cliente.Codigo, id = cliente.ID });
                        if (otro != null)
                            throw new BusinessException($"El código {cliente.Codigo} ya es del cliente {otro}.");
                    }
                    if (cliente.IDEmpresa == 0 && Empresa != null)
                        cliente.IDEmpresa = Empresa.ID;
                    if (cliente.DatosEmpresa == null)
                        cliente.DatosEmpresa = new DatosEmpresa();
                    ctx.Guardar(cliente);
                    foreach (var direccion in cliente.DatosEmpresa.Direcciones)
                        ctx.Guardar(direccion.Direccion);
                    ctx.Guardar(cliente.DatosEmpresa);
                    ctx.Ejecutar("UPDATE Cliente SET NombreApellido = Nombre WHERE IDCliente = @id", new { id = cliente.ID });
                });
        }

        #endregion

        #region Retail customers and employees

        /// <summary>
        /// Saves the retail customer with its addresses, external accounts and loyalty cards. The
        /// name is required, the e-mail must be valid and a card's number must not be held by
        /// another customer's card of the same type.
        /// </summary>
        public void SaveClienteFinalRetail(ClienteFinalRetail cliente, QueryHelper queryHelper = null)
        {
            GuardarClienteRetail(cliente, queryHelper);
        }

        /// <summary>Saves the employee like a retail customer, numbering it when it has no number.</summary>
        public void SaveEmpleado(Empleado empleado, QueryHelper queryHelper = null)
        {
            GuardarClienteRetail(empleado, queryHelper);
        }

        private void GuardarClienteRetail(ClienteRetail cliente, QueryHelper queryHelper)
        {
            if (cliente == null)
                throw new ErrorDeProgramacionException("No hay cliente para guardar.");
            if (string.IsNullOrWhiteSpace(cliente.Nombre))
                throw new BusinessException("El nombre del cliente es obligatorio.");
            if (!string.IsNullOrWhiteSpace(cliente.Email) && !cliente.Email.IsValidEmail())
                throw new BusinessException($"El correo {cliente.Email} no es válido.");
            using (var ctx = AbrirContexto(queryHelper))
                ctx.EnTransaccion(() =>
                {
                    foreach (var fid in cliente.Fidelizaciones ?? new TrackableCollection<FidelizacionCliente>())
                    {
                        if (fid.TarjetaFidelizacion == null)
                            throw new BusinessException("La tarjeta de fidelización debe tener su tipo.");
                        if (cliente.Fidelizaciones.Count(x => x.TarjetaFidelizacion?.ID == fid.TarjetaFidelizacion.ID && x.Numero == fid.Numero) > 1)
                            throw new BusinessException($"La tarjeta {fid.TarjetaFidelizacion.Nombre} número {fid.Numero} está repetida.");
                        var duenio = ctx.Escalar(@"SELECT trim(coalesce(c.Nombre, '') || ' ' || coalesce(c.Apellido, '')) FROM FidelizacionCliente f
                            JOIN Cliente c ON c.IDCliente = f.IDClienteRetail
                            WHERE f.IDTarjetaFidelizacion = @tarjeta AND f.Numero = @numero AND f.IDClienteRetail <> @id",
                            new { tarjeta = fid.TarjetaFidelizacion.ID, numero = fid.Numero, id = cliente.ID });
                        if (duenio != null)
                            throw new BusinessException($"La tarjeta {fid.TarjetaFidelizacion.Nombre} número {fid.Numero} ya es de {duenio}.");
                    }
                    var ahora = DateTime.Now;
                    if (cliente.ID == 0)
                        cliente.Creacion = ahora;
                    else
                        cliente.Modificacion = ahora;
                    if (cliente.Empresa == null && Empresa != null)
                        cliente.Empresa = Empresa;
                    if (cliente is Empleado empleado && empleado.NumeroEmpleado == 0)
                        empleado.NumeroEmpleado = Convert.ToInt64(ctx.Escalar("SELECT coalesce(max(NumeroEmpleado), 0) + 1 FROM Cliente WHERE Discriminador = 'Empleado'"));
                    foreach (var direccion in cliente.Direcciones ?? new TrackableCollection<Direccion>())
                        ctx.Guardar(direccion);
                    ctx.Guardar(cliente);
                    ctx.Ejecutar("UPDATE Cliente SET NombreApellido = trim(coalesce(Nombre, '') || ' ' || coalesce(Apellido, '')) WHERE IDCliente = @id", new { id = cliente.ID });
                });
        }

        /// <summary>
        /// The customers of the IDs, each of its own class (retail, employee, wholesale) with its
        /// columns; IDs without a customer are left out.
        /// </summary>
        public List<Cliente> GetAllClientesBase(List<long> ids, QueryHelper queryHelper = null, bool noTracking = false)
        {
            using (var ctx = AbrirContexto(queryHelper, noTracking))
                return ctx.PorIDs(typeof(Cliente), ids ?? new List<long>()).Values.Cast<Cliente>().OrderBy(x => x.ID).ToList();
        }

        /// <summary>
        /// The employees by document, name, surname, employee number, phone or e-mail (a text
        /// matches any part of the field), of the employee type and of the branch (one of their
        /// fixed posts) when given. With isActive only those not deleted; without isBlackListed
        /// only those not blacklisted.
        /// </summary>
        public List<EmpleadoSelectionData> GetEmpleadosByFilter(string documento, string nombre, string apellido, string numeroEmpleado, string telefono, string email,
            long? idTipoEmpleado, long? idSucursal, bool isBlackListed = false, bool isActive = true, QueryHelper qHelper = null)
        {
            var f = new FiltroSql();
            f.Y("c.Discriminador = 'Empleado'");
            if (!string.IsNullOrWhiteSpace(documento))
                f.Y($"replace(replace(replace(coalesce(c.DocumentoIdentidad, ''), '.', ''), '-', ''), ' ', '') LIKE {f.Contiene(documento.QuitSpaces_Dots_Dash())} ESCAPE '\\'");
            LectorFilas.YContiene(f, "c.Nombre", nombre);
            LectorFilas.YContiene(f, "c.Apellido", apellido);
            if (!string.IsNullOrWhiteSpace(numeroEmpleado))
                f.Y("CAST(c.NumeroEmpleado AS TEXT) = " + f.Param(numeroEmpleado.Trim()));
            if (!string.IsNullOrWhiteSpace(telefono))
            {
                var p = f.Contiene(telefono);
                f.Y($"c.Telefono1 LIKE {p} ESCAPE '\\' OR c.Celular LIKE {p} ESCAPE '\\'");
            }
            LectorFilas.YContiene(f, "c.Email", email);
            if (idTipoEmpleado.HasValue)
                f.Y("c.IDTipoEmpleado = " + f.Param(idTipoEmpleado.Value));
            if (idSucursal.HasValue)
                f.Y("EXISTS (SELECT 1 FROM SucursalEmpleadosFijos sf WHERE sf.IDCliente = c.IDCliente AND sf.IDSucursal = " + f.Param(idSucursal.Value) + ")");
            f.YSi(isActive, "c.Borrado = 0");
            f.YSi(!isBlackListed, "c.ListaNegra = 0");
            using (var ctx = AbrirContexto(qHelper))
                return LectorFilas.Leer<EmpleadoSelectionData>(ctx, $@"SELECT c.IDCliente AS ID, c.Nombre, c.Apellido, c.DocumentoIdentidad, c.NumeroEmpleado, c.EsVendedorMayorista
                    FROM Cliente c WHERE {f.Where} ORDER BY c.Apellido, c.Nombre", f.Parametros);
        }

        /// <summary>The employee types whose employees clock in and out (HabilitadoControlHorario).</summary>
        public List<TipoEmpleado> GetAllTipoEmpleadosHabilitadosParaControlHorario(QueryHelper queryHelper = null)
        {
            return GetObjects<TipoEmpleado>("HabilitadoControlHorario = 1", null, queryHelper, true, false).OrderBy(x => x.Nombre).ToList();
        }

        #endregion

        #region Quick find

        /// <summary>
        /// Up to <paramref name="cantidad"/> live retail customers whose name, surname, document,
        /// mobile or e-mail holds the text, by surname and name.
        /// </summary>
        public Task<List<ClienteFinalRetailSelectionData>> QuickFindClientesRetail(string texto, int cantidad, QueryHelper queryHelper = null)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return Task.FromResult(new List<ClienteFinalRetailSelectionData>());
            var f = new FiltroSql();
            f.Y("c.Discriminador = 'ClienteFinalRetail' AND c.Borrado = 0 AND c.ListaNegra = 0");
            var p = f.Contiene(texto);
            f.Y($@"c.NombreApellido LIKE {p} ESCAPE '\' OR (coalesce(c.Apellido, '') || ' ' || coalesce(c.Nombre, '')) LIKE {p} ESCAPE '\'
                OR c.DocumentoIdentidad LIKE {p} ESCAPE '\' OR c.Celular LIKE {p} ESCAPE '\' OR c.Email LIKE {p} ESCAPE '\'");
            using (var ctx = AbrirContexto(queryHelper))
                return Task.FromResult(LectorFilas.Leer<ClienteFinalRetailSelectionData>(ctx, $@"SELECT c.IDCliente AS ID, c.Nombre, c.Apellido, c.DocumentoIdentidad, c.Celular, c.Email
                    FROM Cliente c WHERE {f.Where} ORDER BY c.Apellido, c.Nombre LIMIT {f.Param(Math.Max(cantidad, 0))}", f.Parametros));
        }

        /// <summary>Up to <paramref name="cantidad"/> live wholesale customers whose code, name, company name or tax number holds the text.</summary>
        public Task<List<ClienteMayoristaSelectionData>> QuickFindClientesMayoristas(string texto, int cantidad, QueryHelper queryHelper = null)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return Task.FromResult(new List<ClienteMayoristaSelectionData>());
            var f = new FiltroSql();
            f.Y("c.Discriminador = 'ClienteMayorista' AND c.Borrado = 0 AND c.ListaNegra = 0");
            var p = f.Contiene(texto);
            f.Y($"c.Codigo LIKE {p} ESCAPE '\\' OR c.Nombre LIKE {p} ESCAPE '\\' OR c.EmpresaCliente LIKE {p} ESCAPE '\\' OR c.NumeroRegistroImpositivo LIKE {p} ESCAPE '\\'");
            using (var ctx = AbrirContexto(queryHelper))
                return Task.FromResult(LectorFilas.Leer<ClienteMayoristaSelectionData>(ctx, $@"SELECT c.IDCliente AS ID, c.Codigo, c.Nombre, c.Telefono1, c.Telefono2, c.Email,
                        c.EmpresaCliente AS RazonSocial, c.NumeroRegistroImpositivo, c.Borrado, c.DatosEnvio, c.FechaCreacion, c.CondicionesFacturacion
                    FROM Cliente c WHERE {f.Where} ORDER BY c.Nombre LIMIT {f.Param(Math.Max(cantidad, 0))}", f.Parametros));
        }

        /// <summary>Up to <paramref name="cantidad"/> live employees whose name, surname, document or number holds the text.</summary>
        public Task<List<EmpleadoSelectionData>> QuickFindEmpleados(string texto, int cantidad, QueryHelper queryHelper = null)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return Task.FromResult(new List<EmpleadoSelectionData>());
            var f = new FiltroSql();
            f.Y("c.Discriminador = 'Empleado' AND c.Borrado = 0");
            var p = f.Contiene(texto);
            f.Y($@"c.NombreApellido LIKE {p} ESCAPE '\' OR (coalesce(c.Apellido, '') || ' ' || coalesce(c.Nombre, '')) LIKE {p} ESCAPE '\'
                OR c.DocumentoIdentidad LIKE {p} ESCAPE '\' OR CAST(c.NumeroEmpleado AS TEXT) = {f.Param(texto.Trim())}");
            using (var ctx = AbrirContexto(queryHelper))
                return Task.FromResult(LectorFilas.Leer<EmpleadoSelectionData>(ctx, $@"SELECT c.IDCliente AS ID, c.Nombre, c.Apellido, c.DocumentoIdentidad, c.NumeroEmpleado, c.EsVendedorMayorista
                    FROM Cliente c WHERE {f.Where} ORDER BY c.Apellido, c.Nombre LIMIT {f.Param(Math.Max(cantidad, 0))}", f.Parametros));
        }

        #endregion

        #region Loyalty

        /// <summary>The customer's loyalty cards with their type and customer, by type and number.</summary>
        public List<FidelizacionCliente> GetFidelizacionesCliente<T>(EntityID<T> cliente, QueryHelper queryHelper = null) where T : Cliente
        {
            return GetObjects<FidelizacionCliente>("IDClienteRetail = @id", new { id = cliente.ID }, queryHelper, false, true)
                .OrderBy(x => x.TarjetaFidelizacion?.Nombre).ThenBy(x => x.Numero).ToList();
        }

        /// <summary>
        /// Sets the card's points to <paramref name="puntos"/> (not below zero), recording the
        /// change as a manual move.
        /// </summary>
        public void UpdatePuntosTarjetaFid(EntityID<FidelizacionCliente> fidelizacion, decimal puntos, QueryHelper queryHelper = null)
        {
            if (puntos < 0)
                throw new BusinessException("La cantidad total de puntos no puede ser negativo");
            using (var ctx = AbrirContexto(queryHelper))
                ctx.EnTransaccion(() =>
                {
                    var actuales = PuntosTarjeta(ctx, fidelizacion);
                    RegistrarMovimientoFidelizacion(ctx, fidelizacion.ID, puntos - actuales, "Modificación de puntos: " + actuales.ToString("0.00", CultureInfo.InvariantCulture)
                        + " a " + puntos.ToString("0.00", CultureInfo.InvariantCulture));
                });
        }

        /// <summary>
        /// Adds (<paramref name="sumar"/>) or takes away the points from the card, recording the
        /// move with its description; the balance may not go below zero.
        /// </summary>
        public void MovimientoFidelizacionManual(EntityID<FidelizacionCliente> fidelizacion, decimal puntos, bool sumar, string descripcion, QueryHelper queryHelper = null)
        {
            if (puntos <= 0)
                throw new BusinessException("La cantidad de puntos debe ser mayor a cero.");
            using (var ctx = AbrirContexto(queryHelper))
                ctx.EnTransaccion(() =>
                {
                    var actuales = PuntosTarjeta(ctx, fidelizacion);
                    var movimiento = sumar ? puntos : -puntos;
                    if (actuales + movimiento < 0)
                        throw new BusinessException("La cantidad total de puntos no puede ser negativo");
                    RegistrarMovimientoFidelizacion(ctx, fidelizacion.ID, movimiento, descripcion);
                });
        }

        private static decimal PuntosTarjeta(Contexto ctx, EntityID<FidelizacionCliente> fidelizacion)
        {
            var puntos = ctx.Escalar("SELECT Puntos FROM FidelizacionCliente WHERE IDFidelizacionCliente = @id", new { id = fidelizacion.ID });
            if (puntos == null && ctx.Escalar("SELECT 1 FROM FidelizacionCliente WHERE IDFidelizacionCliente = @id", new { id = fidelizacion.ID }) == null)
                throw new EntityNotFoundException(typeof(FidelizacionCliente), fidelizacion.ID);
            return puntos == null ? 0m : Convert.ToDecimal(puntos, CultureInfo.InvariantCulture);
        }

        private static void RegistrarMovimientoFidelizacion(Contexto ctx, long idFidelizacion, decimal puntos, string descripcion)
        {
            ctx.Ejecutar("UPDATE FidelizacionCliente SET Puntos = coalesce(Puntos, 0) + @puntos WHERE IDFidelizacionCliente = @id", new { puntos, id = idFidelizacion });
            ctx.Ejecutar(@"INSERT INTO MovimientoFidelizacion (IDFidelizacionCliente, Fecha, Puntos, Descripcion, Manual, IDUsuario)
                VALUES (@id, @fecha, @puntos, @descripcion, 1, @usuario)", new { id = idFidelizacion, fecha = DateTime.Now, puntos, descripcion, usuario = ctx.Usuario?.ID });
        }

        #endregion

        #region Subjects and external systems

        /// <summary>Records a subject (event) of a customer: its type, customer and comments are required.</summary>
        public void SaveAsuntoCliente(AsuntoCliente asunto, QueryHelper queryHelper = null)
        {
            if (asunto == null)
                throw new ErrorDeProgramacionException("No hay asunto para guardar.");
            if (asunto.IDCliente == 0)
                throw new BusinessException("Debe indicar el Cliente");
            if (asunto.IDTipoAsuntoCliente == 0)
                throw new BusinessException("Debe indicar el Tipo de Evento");
            using (var ctx = AbrirContexto(queryHelper))
            {
                if (ctx.Escalar("SELECT 1 FROM Cliente WHERE IDCliente = @id", new { id = asunto.IDCliente }) == null)
                    throw new EntityNotFoundException(typeof(Cliente), asunto.IDCliente);
                if (ctx.Escalar("SELECT 1 FROM TipoAsuntoCliente WHERE IDTipoAsuntoCliente = @id", new { id = asunto.IDTipoAsuntoCliente }) == null)
                    throw new EntityNotFoundException(typeof(TipoAsuntoCliente), asunto.IDTipoAsuntoCliente);
                ctx.Guardar(asunto);
            }
        }

        /// <summary>The external systems a customer can have an account in (social networks).</summary>
        public List<SistemaExterno> GetSistemasExternos(QueryHelper queryHelper = null)
        {
            return GetAllEmptyObject<SistemaExterno>(queryHelper);
        }

        /// <summary>
        /// The social network user of the ID, asked to the service at the address of the parameter
        /// URL_API_REDES_SOCIALES: its name, its picture and the date it liked the company's page
        /// (null when it did not).
        /// </summary>
        public Tuple<string, Uri, DateTime?> GetFacebookUser(string idUsuario)
        {
            if (string.IsNullOrWhiteSpace(idUsuario))
                throw new BusinessException("Debe indicar el usuario.");
            var url = ValorParametroSesion(ParametrosCodes.URL_API_REDES_SOCIALES);
            return new ClienteRedesSociales(url).GetUsuario(idUsuario.Trim());
        }

        /// <summary>The value of a parameter for the session's branch, else its company, else everywhere.</summary>
        private string ValorParametroSesion(string codigo)
        {
            var ambito = (Commons.Interfaces.ISTEntity)Sucursal ?? Empresa;
            return GetValorParametro(ambito, codigo, true)?.Valor;
        }

        #endregion

        #region Coupons

        /// <summary>
        /// The latest discount coupon issued to the customer, or sent to the e-mail (one coupon per
        /// address); null when there is none.
        /// </summary>
        public CuponPromo GetUltimoCuponPromo(EntityID<Cliente> cliente, string email, QueryHelper queryHelper = null)
        {
            return GetObjects<CuponPromo>("IDCliente = @id OR (@email <> '' AND lower(trim(MailEnviado)) = lower(trim(@email)))",
                new { id = cliente.ID, email = email ?? "" }, queryHelper, true, true)
                .OrderByDescending(x => x.FechaEmision).ThenByDescending(x => x.ID).FirstOrDefault();
        }

        /// <summary>Issues a new discount coupon for the customer, addressed to its e-mail, with a code of its own.</summary>
        public CuponPromo GenerarCuponPromo(ClienteRetail cliente, QueryHelper queryHelper = null)
        {
            if (cliente == null || cliente.ID == 0)
                throw new BusinessException("El cupón se genera para un cliente guardado.");
            if (string.IsNullOrWhiteSpace(cliente.Email))
                throw new BusinessException($"El cliente {cliente.NombreApellido} no tiene correo.");
            var cupon = new CuponPromo { IDCliente = cliente.ID, MailEnviado = cliente.Email.Trim(), FechaEmision = DateTime.Now };
            using (var ctx = AbrirContexto(queryHelper))
                ctx.EnTransaccion(() =>
                {
                    ctx.Guardar(cupon);
                    cupon.Codigo = "C" + cliente.ID.ToString(CultureInfo.InvariantCulture) + "-" + cupon.ID.ToString("D6", CultureInfo.InvariantCulture);
                    ctx.Ejecutar("UPDATE CuponPromo SET Codigo = @codigo WHERE IDCuponPromo = @id", new { codigo = cupon.Codigo, id = cupon.ID });
                });
            return cupon;
        }

        /// <summary>
        /// Mails the coupon, with its document attached, to its MailEnviado through the server of
        /// <paramref name="configuracion"/>, and records the address and date it went to once sent.
        /// A coupon already used is not sent. <paramref name="completado"/> gets the outcome.
        /// </summary>
        public void EnviarCuponMail(CuponPromo cupon, string rutaCupon, MailConfiguration configuracion, Action<System.ComponentModel.AsyncCompletedEventArgs> completado)
        {
            if (cupon == null || cupon.ID == 0)
                throw new ErrorDeProgramacionException("El cupón a enviar debe estar guardado.");
            if (cupon.FechaUso.HasValue)
                throw new BusinessException($"El cupón {cupon.Codigo} ya fue utilizado.");
            if (string.IsNullOrWhiteSpace(cupon.MailEnviado) || !cupon.MailEnviado.IsValidEmail())
                throw new BusinessException($"El correo {cupon.MailEnviado} no es válido.");
            var mail = cupon.MailEnviado.Trim();
            var cuerpo = $"Le enviamos su cupón de descuento {cupon.Codigo}.";
            var adjuntos = string.IsNullOrWhiteSpace(rutaCupon) ? null : new List<string> { rutaCupon };
            MileLio.Common.Utils.MailUtils.SendMailWithMultipleAttachments(configuracion, mail, "Cupón de descuento " + cupon.Codigo, cuerpo, false, adjuntos, e =>
            {
                if (e.Error == null && !e.Cancelled)
                    using (var ctx = AbrirContexto())
                        ctx.Ejecutar("UPDATE CuponPromo SET MailEnviado = @mail, FechaEnvio = @fecha WHERE IDCuponPromo = @id", new { mail, fecha = DateTime.Now, id = cupon.ID });
                completado?.Invoke(e);
            }, true);
        }

        #endregion
    }
}
