/*
 * Base class for forms that edit one entity, built on CasoUso. Its virtual methods for selecting
 * by id, copying values in, showing the form and returning the current id all throw
 * NotImplementedException here, so a subclass must override each one it uses. At runtime, forms
 * are built through the protected constructor, which passes the app to CasoUso.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Commons.Exceptions;

namespace MileLio.Commons.UI.BaseWindows {
    public class EntityEditForm: CasoUso {

        /// <summary>
        /// Outside design mode this throws ErrorDeProgramacionException, so calling new
        /// EntityEditForm() at runtime fails at once.
        /// </summary>
        public EntityEditForm() {
            //si no está en el designer lanza una excepción
            if(!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                throw new ErrorDeProgramacionException("Este constructor es solo para el Designer del VS");
        }

        protected EntityEditForm(IIPointApp app) : base(app) {
        }

        public virtual bool Select<TEntity>(long? id, WaitCursorHelper wait) where TEntity : ISTEntity {
            throw new NotImplementedException("Método virtual obligatorio");
        }

        public virtual void CopyValuesToActual<TEntity>(TEntity valuesToCopy) where TEntity : ISTEntity {
            throw new NotImplementedException("Método virtual obligatorio");
        }

        /// <summary>
        /// Calling this on a subclass that does not override it throws instead of showing anything.
        /// </summary>
        public virtual void ShowForm(NotifyCallback notify, CasoUso caller, bool popup, WaitCursorHelper wait) {
            throw new NotImplementedException("Método virtual obligatorio");
        }

        /// <summary>
        /// Método virtual que debe ser sobreescrito para retornar el ID del objeto actual
        /// </summary>
        public virtual long? GetActualID() {
            throw new NotImplementedException("Método virtual obligatorio");
        }

    }
}
