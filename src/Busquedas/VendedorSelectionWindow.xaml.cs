/*
 * Lists the Usuario records returned by GetVendedoresSucursalByFilter, filtered by two text boxes
 * and an optional TipoEmpleado. The text boxes are captured by Controls_Loaded as each control
 * loads, so GetFilteredItems, which reads their Text, depends on both having loaded first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Busquedas
{
    public partial class VendedorSelectionWindow : SingletonEntitySelectionWindow<Usuario, VendedorSelectionWindow>
    {
        #region Controles de Interfaz
        TextEdit txtNombreUsuario;
        TextEdit txtNombreApellido;
        #endregion

        #region Propiedades
        public TipoEmpleado TipoEmpleado { get; set; }
        public List<TipoEmpleado> TipoEmpleadoLookup { get; set; }
        #endregion

        #region Constructors
        protected VendedorSelectionWindow(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            // Filled before InitializeComponent, so the lookup list already exists when the XAML
            // builds its controls.
            TipoEmpleadoLookup = Facade.GetAllObject<TipoEmpleado>(null, true);
            InitializeComponent();
        }

        #endregion

        #region Titulo

        public override string MakeTitle()
        {
            return String.Format(Labels.EntitySelectionWindow_Title, Labels.VendedorSelection_Vendedor);
        }
        #endregion

        #region Overrides EntitySelectionWindow members

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Reads the current Text of both captured boxes and the selected TipoEmpleado through
            // IdOrNull(); Facade's results are cast to EntitySelectionData without going through
            // CreateDataFromEntity.
            return Facade.GetVendedoresSucursalByFilter(txtNombreUsuario.Text, txtNombreApellido.Text, TipoEmpleado.IdOrNull(), true).Cast<EntitySelectionData>().ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            Usuario o = entity as Usuario;
            // The row reads through o.Empleado and its TipoEmpleado, so each mapped user must have
            // an Empleado with a TipoEmpleado; only the type's Nombre is kept.
            return (new VendedorSelectionData()
            {
                Apellido = o.Empleado.Apellido,
                Nombre = o.Empleado.Nombre,
                NombreUsuario = o.NombreUsuario,
                TipoEmpleado = o.Empleado.TipoEmpleado.Nombre,
                NumeroEmpleado = o.Empleado.NumeroEmpleado,
            });

        }

        #endregion

        #region Metodos Auxiliares

        public void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The control's Tag string decides which field receives it; any other Tag is
                // ignored, and a sender without a Tag throws into the catch below.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "txtNombreUsuario":
                        txtNombreUsuario = sender as TextEdit;
                        break;
                    case "txtNombreApellido":
                        txtNombreApellido = sender as TextEdit;
                        break;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        #endregion
    }
}
