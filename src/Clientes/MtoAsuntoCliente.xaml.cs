/*
 * A window that records a client event. The user picks a client in a selection control, chooses an
 * event type from a list loaded at construction, and enters a date and comments; accepting
 * validates these and saves an AsuntoCliente through the facade. SetCliente can run before the
 * selection control has loaded, in which case only the client ID is kept and later handed to the
 * control's Init. Result tells the caller whether a save happened.
 */
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Windows;
using MileLio.Commons.UI.Interfaces;
using System.Windows.Controls;
using System.Windows.Documents;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;

namespace MileLio.Commons.UI.Clientes
{
    /// <summary>
    /// Interaction logic for MtoAsuntoCliente.xaml
    /// </summary>
    public partial class MtoAsuntoCliente : CasoUso
    {
        /// <summary>
        /// False after construction and after cancelling; set to true only once the save has
        /// completed.
        /// </summary>
        public Boolean Result { get; set; }

        public List<TipoAsuntoCliente> AllTiposAsuntosClientes { get; }
        public DateTime Fecha { get; set; }
        public String Comentarios { get; set; }
        public TipoAsuntoCliente SelectedAsuntoCliente { set; get; }

        /// <summary>
        /// Holds the client ID passed to SetCliente while the selector is not yet loaded;
        /// ClienteSel_Loaded passes it to Init.
        /// </summary>
        public long? IDClienteACargarEnLoaded { get; private set; }

        public MtoAsuntoCliente(IIPointApp app) : base(app)
        {
            this.IsModificationControlEnabled = false;
            this.Fecha = DateTime.Now;
            Result = false;
            // Filled once here, since the property has only a getter.
            AllTiposAsuntosClientes = this.Facade.GetAllEmptyObject<TipoAsuntoCliente>();
            InitializeComponent();
        }

        /// <summary>
        /// Stays null until ClienteSel_Loaded runs; SetCliente branches on this.
        /// </summary>
        MileLio.Commons.UI.Controls.ClienteSelctionEdit ClienteSel;

        private void ClienteSel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ClienteSel = sender as MileLio.Commons.UI.Controls.ClienteSelctionEdit;
                // Limits the selector to retail, employee and wholesale clients.
                this.ClienteSel.ClientesMostrados = new Controls.TipoCliente[] { Controls.TipoCliente.Retail, Controls.TipoCliente.Empleado, Controls.TipoCliente.Mayorista};
                this.ClienteSel.Init(this, IDClienteACargarEnLoaded);
                // Runs Init again with the same stored ID each time the window's Opened event
                // fires.
                this.Opened += (a, b) => { this.ClienteSel.Init(this, IDClienteACargarEnLoaded); };
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    Result = false;
                    Close(waitCursor);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void btbAceptar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // The BusinessException goes to the catch below, which hands it to
                    // ExceptionHandler; the window stays open and Result stays unchanged.
                    if (this.ClienteSel.Cliente == null) throw new BusinessException("Debe indicar el Cliente");
                    if (this.SelectedAsuntoCliente == null) throw new BusinessException("Debe indicar el Tipo de Evento");
                    var asuntoCliente = new AsuntoCliente();
                    asuntoCliente.IDTipoAsuntoCliente = this.SelectedAsuntoCliente.ID;
                    asuntoCliente.IDCliente = this.ClienteSel.Cliente.ID;
                    asuntoCliente.Comentarios = this.Comentarios;
                    asuntoCliente.Vigencia = this.Fecha;
                    // Saving comes before the flags, so a failed save skips setting CasoResult and
                    // Result and skips closing.
                    this.Facade.SaveAsuntoCliente(asuntoCliente);
                    this.CasoResult = true;
                    Result = true;
                    Close(waitCursor);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// If the selector is loaded, the client is set on it directly; otherwise only the ID is
        /// stored, and a null cliente stores a null ID.
        /// </summary>
        internal void SetCliente(Cliente cliente)
        {
            if (this.ClienteSel != null) this.ClienteSel.Cliente = cliente;
            else IDClienteACargarEnLoaded = cliente?.ID;
        }
    }
}
