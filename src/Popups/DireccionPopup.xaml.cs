/*
 * Edits an address in a modal window on a copy, so the caller's Direccion changes only when
 * MergeDireccion copies fields back. The caller constructs the window with an owner and an
 * address, shows it, and, after an accepted close, calls MergeDireccion to learn whether anything
 * differed. With a null address a fresh Direccion is edited; Original stays null and
 * MergeDireccion returns false, so the caller must read the Direccion property instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.Utils;
using MileLio.Entities;


namespace MileLio.Commons.UI.Popups
{
	/// <summary>
	/// Interaction logic for DireccionPopup.xaml
	/// </summary>
	public partial class DireccionPopup : Window
	{
        Direccion Original { get; set; }
        public Direccion Direccion { get; set; }
        private DireccionPopup()
		{
            this.InitializeComponent();
		}

        public DireccionPopup(Window owner, Direccion dir)
            : this()
        {
            UIHelper.FocusFirstEnabledControl(this.Content as System.Windows.Media.Visual);
            // Any exception from assigning Owner is swallowed, leaving the window without an owner
            // rather than failing to open.
            try
            {
                this.Owner = owner;
            }
            catch { }
            this.Original = dir;
            if (dir == null)
                this.Direccion = new Direccion();
            else
                this.Direccion = dir.Clone() as Direccion;

            // All bindings target the copy, not Original.
            this.DataContext = this.Direccion;
        }
        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Location data is saved before DialogResult is set. If it throws, the error is
                // shown and the dialog stays open.
                this.UsrDireccion.SaveNewLocationData();
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Compares the 14 listed fields with != and copies only those that differ. For example, if
        /// only Calle was edited, only Calle is assigned and the result is true. Fields outside
        /// this list are never copied back.
        /// </summary>
        public bool MergeDireccion()
        {
            bool result = false;

            if (this.Original != null)
            {
                // Tracking is started on Original before any assignment, and it is started even
                // when no field ends up differing.
                this.Original.StartNulleableTracking();
                if (this.Original.Apartamento != this.Direccion.Apartamento)
                {
                    this.Original.Apartamento = this.Direccion.Apartamento;
                    result = true;
                }
                if (this.Original.Calle != this.Direccion.Calle)
                {
                    this.Original.Calle = this.Direccion.Calle;
                    result = true;
                }
                if (this.Original.Ciudad != this.Direccion.Ciudad)
                {
                    this.Original.Ciudad = this.Direccion.Ciudad;
                    result = true;
                }
                if (this.Original.CodigoPostal != this.Direccion.CodigoPostal)
                {
                    this.Original.CodigoPostal = this.Direccion.CodigoPostal;
                    result = true;
                }
                if (this.Original.Dato1 != this.Direccion.Dato1)
                {
                    this.Original.Dato1 = this.Direccion.Dato1;
                    result = true;
                }
                if (this.Original.Dato2 != this.Direccion.Dato2)
                {
                    this.Original.Dato2 = this.Direccion.Dato2;
                    result = true;
                }
                if (this.Original.Dato3 != this.Direccion.Dato3)
                {
                    this.Original.Dato3 = this.Direccion.Dato3;
                    result = true;
                }
                if (this.Original.Dato4 != this.Direccion.Dato4)
                {
                    this.Original.Dato4 = this.Direccion.Dato4;
                    result = true;
                }
                if (this.Original.Dato5 != this.Direccion.Dato5)
                {
                    this.Original.Dato5 = this.Direccion.Dato5;
                    result = true;
                }
                if (this.Original.Dato6 != this.Direccion.Dato6)
                {
                    this.Original.Dato6 = this.Direccion.Dato6;
                    result = true;
                }
                if (this.Original.Estado != this.Direccion.Estado)
                {
                    this.Original.Estado = this.Direccion.Estado;
                    result = true;
                }
                if (this.Original.Localidad != this.Direccion.Localidad)
                {
                    this.Original.Localidad = this.Direccion.Localidad;
                    result = true;
                }
                if (this.Original.Numero != this.Direccion.Numero)
                {
                    this.Original.Numero = this.Direccion.Numero;
                    result = true;
                }
                if (this.Original.Pais != this.Direccion.Pais)
                {
                    this.Original.Pais = this.Direccion.Pais;
                    result = true;
                }
               
            }
            // The result is false when Original is null or when all 14 fields match.
            return result;
        }

    }
}
