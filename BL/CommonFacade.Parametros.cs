using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Parameters: each code (ParametrosCodes) is defined in the Parametro table with a default
    /// value; ParametroInst holds the values given to it everywhere (no scope), or for a
    /// GrupoComercial, Empresa, Sucursal or Deposito. The value for an entity is the one of its
    /// nearest scope, else the one given everywhere, else the default (a null Valor when the
    /// parameter is not set).
    /// </summary>
    public partial class CommonFacade
    {
        private readonly ConcurrentDictionary<string, List<ParametroInst>> _Parametros = new ConcurrentDictionary<string, List<ParametroInst>>();

        /// <summary>
        /// Reads from the database every value of those parameters, and their defaults (as values
        /// with no scope and ID 0), to pass to GetValorParametro.
        /// </summary>
        public List<ParametroInst> GetParametros(QueryHelper queryHelper, params string[] codigos)
        {
            using (var ctx = AbrirContexto(queryHelper, true))
                return codigos.Distinct().SelectMany(c => LeerParametro(ctx, c)).ToList();
        }

        /// <summary>
        /// The value of the parameter for the entity (see the class). The values read are kept;
        /// forceDbRefresh reads them again.
        /// </summary>
        public ParametroInst GetValorParametro(ISTEntity entidad, string codigo, bool forceDbRefresh = false, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper, true))
            {
                if (forceDbRefresh || !_Parametros.TryGetValue(codigo, out var valores))
                    valores = LeerParametro(ctx, codigo);
                return Resolver(ctx, entidad, codigo, valores);
            }
        }

        /// <summary>
        /// The value of the parameter for the entity, taken from the values that GetParametros
        /// read (from the database when they do not hold that parameter).
        /// </summary>
        public ParametroInst GetValorParametro(ISTEntity entidad, string codigo, bool forceDbRefresh, List<ParametroInst> parametros)
        {
            if (parametros == null || !parametros.Any(p => p.CodigoParametro == codigo))
                return GetValorParametro(entidad, codigo, forceDbRefresh, (QueryHelper)null);
            using (var ctx = AbrirContexto(null, true))
                return Resolver(ctx, entidad, codigo, parametros);
        }

        /// <summary>
        /// Gives the parameter a value for the scope entity (everywhere when it is null); a null
        /// value removes the one given there.
        /// </summary>
        public void SetValorParametro(ISTEntity ambito, string codigo, string valor, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                ctx.EnTransaccion(() =>
                {
                    if (ctx.Escalar("SELECT count(*) FROM Parametro WHERE Codigo = @codigo", new { codigo }) is long n && n == 0)
                        throw new ErrorDeProgramacionException($"El parámetro {codigo} no está definido.");
                    var tipo = ambito == null ? null : ctx.MapeoDe(ambito.GetType()).Tabla;
                    var id = ambito?.ID;
                    ctx.Ejecutar("DELETE FROM ParametroInst WHERE CodigoParametro = @codigo AND TipoAmbito IS @tipo AND IDAmbito IS @id", new { codigo, tipo, id });
                    if (valor != null)
                        ctx.Ejecutar("INSERT INTO ParametroInst (CodigoParametro, TipoAmbito, IDAmbito, Valor) VALUES (@codigo, @tipo, @id, @valor)", new { codigo, tipo, id, valor });
                });
            }
            _Parametros.TryRemove(codigo, out _);
        }

        private List<ParametroInst> LeerParametro(Contexto ctx, string codigo)
        {
            var definicion = ctx.Escalar("SELECT count(*) FROM Parametro WHERE Codigo = @codigo", new { codigo });
            if ((long)definicion == 0)
                throw new ErrorDeProgramacionException($"El parámetro {codigo} no está definido.");
            var valores = ctx.Leer<ParametroInst>("CodigoParametro = @codigo", new { codigo });
            valores.Add(new ParametroInst
            {
                CodigoParametro = codigo,
                Valor = (string)ctx.Escalar("SELECT ValorPorDefecto FROM Parametro WHERE Codigo = @codigo", new { codigo }),
            });
            _Parametros[codigo] = valores;
            return valores;
        }

        private ParametroInst Resolver(Contexto ctx, ISTEntity entidad, string codigo, List<ParametroInst> parametros)
        {
            var delCodigo = parametros.Where(p => p.CodigoParametro == codigo).ToList();
            var ambitos = entidad == null ? new List<Tuple<string, long>>() : Ambitos(ctx, entidad);
            foreach (var ambito in ambitos)
            {
                var valor = delCodigo.FirstOrDefault(p => p.TipoAmbito == ambito.Item1 && p.IDAmbito == ambito.Item2);
                if (valor != null)
                    return valor;
            }
            return delCodigo.FirstOrDefault(p => p.TipoAmbito == null && p.ID != 0) ?? delCodigo.FirstOrDefault(p => p.ID == 0);
        }
    }
}
