/*
 * A read-only selection window for Promocion. It searches through the facade by the public Nombre
 * and Tipo properties, which the caller sets, and can narrow the results to one Empresa.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Busquedas
{
    public partial class PromocionSelection : SingletonEntitySelectionWindow<Promocion, PromocionSelection>
    {
        public string Nombre { get; set; }
        public Empresa EmpresaFilter { get; set; }
        public TipoPromocionComision Tipo { get; set; }


        protected PromocionSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // With EmpresaFilter set, the same name and type query still runs, and the results are
            // then filtered in memory by IDEmpresa.
            if (EmpresaFilter == null)
                return Facade.GetPromocionesByFilters(Nombre, Tipo)
                          .Cast<EntitySelectionData>()
                          .ToList();
            else
                return Facade.GetPromocionesByFilters(Nombre, Tipo)
                        .Where(x => x.IDEmpresa == EmpresaFilter.ID)
                        .Cast<EntitySelectionData>()
                        .ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // Expects a Promocion, because the fields are read from the as-cast result with no
            // null check. Only display fields and the Empresa reference ID are copied.
            Promocion p = entity as Promocion;
            return new PromocionSelectionData
            { Nombre = p.Nombre, Descripcion = p.Descripcion, Habilitada = p.Habilitada,
                IDEmpresa = p.ReferenceID(x=>x.Empresa), Tipo = p.TipoPromocionComision
            };
        }
    }
}
