/*
 * Groups WPF and DevExpress helpers for walking a view's controls, validating editors and finding
 * elements. The central piece is IterateFrameworkElementsInVisual, a depth-first walk that also
 * reaches into DevExpress containers whose content is not found through visual children alone. A
 * callback returning true ends the walk. The focus, validate and collect helpers are callbacks for
 * that walk, and the collect callback fills a static list that GetChildControlList recreates on
 * each call. The validation helpers run the rule classes from the ValidationRules namespace and
 * report failures on DevExpress ValidationEventArgs. IDValidatorFloatRange keeps a
 * FloatValidationRule's bounds in step with its bindable properties.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using MileLio.Commons.Properties;
using MileLio.Commons.UI.ValidationRules;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LayoutItem = DevExpress.Xpf.LayoutControl.LayoutItem;
using LayoutGroup = DevExpress.Xpf.LayoutControl.LayoutGroup;

namespace MileLio.Commons.UI
{
    public static class UIHelper
    {
        public delegate void ModifiedEventHandler(Visual v);

        public delegate bool IterateFrameworkElementProc(FrameworkElement c);

        /// <summary>
        /// Returns true as soon as proc returns true for any element reached, otherwise false. In
        /// the designer nothing is walked.
        /// </summary>
        public static bool IterateFrameworkElementsInVisual(Visual v, IterateFrameworkElementProc proc)
        {
            if (v == null || DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return false;

            if (v is ContentControl)
            {
                // A ContentControl is offered to proc and then only its Content is followed; its
                // visual children are not walked.
                if (proc((v as ContentControl)))
                    return true;

                return IterateFrameworkElementsInVisual((v as ContentControl).Content as Visual, proc);
            }

            if (v is DockLayoutManager)
            {
                // Document panels, tab items, layout items and layout groups are walked for their
                // content. The results of these inner walks are not checked, so the walk goes on
                // to the element itself and its visual children either way.
                foreach (BaseLayoutItem item in (v as DockLayoutManager).GetItems())
                {
                    if (item is DocumentPanel)
                        IterateFrameworkElementsInVisual((item as DocumentPanel).Content as Visual, proc);
                }
            }
            else if (v is DXTabControl)
            {
                var l = (v as DXTabControl).Items;
                foreach (Object c in l)
                {
                    if (c is DXTabItem)
                        IterateFrameworkElementsInVisual((c as DXTabItem).Content as Visual, proc);
                }
            }
            else if (v is LayoutItem)
            {
                IterateFrameworkElementsInVisual((v as LayoutItem).Content, proc);
            }
            else if (v is LayoutGroup)
                foreach (FrameworkElement c in (v as LayoutGroup).GetChildren(false))
                    IterateFrameworkElementsInVisual(c, proc);

            // Non-ContentControl elements are offered to proc after their special content and
            // before their visual children.
            if (v is FrameworkElement)
                if (proc((v as FrameworkElement)))
                    return true;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(v); i++)
                if (IterateFrameworkElementsInVisual(VisualTreeHelper.GetChild(v, i) as Visual, proc))
                    return true;

            return false;
        }

        /// <summary>
        /// Walks each visual in list order and stops the whole sequence at the first walk that
        /// returns true.
        /// </summary>
        public static void IterateFrameworkElements<T>(List<T> l, IterateFrameworkElementProc proc) where T : Visual
        {
            foreach (T v in l)
            {
                if (IterateFrameworkElementsInVisual(v, proc))
                    break;
            }
        }

        public static void AddModifiedEvent(Visual v, IterateFrameworkElementProc proc)
        {
            IterateFrameworkElementsInVisual(v, proc);
        }

        /// <summary>
        /// Stops the walk, by returning true, at the first editor that is enabled and not read-only
        /// after focusing it; other elements return false so the search goes on.
        /// </summary>
        private static bool FocusFirstEnabledControlProc(FrameworkElement c)
        {
            if (c is BaseEdit)
            {
                BaseEdit edit = c as BaseEdit;

                if (edit.IsEnabled == false || edit.IsReadOnly == true)
                    return false;

                edit.Focus();
                return true;
            }

            return false;
        }

        public static void FocusFirstEnabledControl<T>(List<T> l) where T : Visual
        {
            IterateFrameworkElements(l, FocusFirstEnabledControlProc);
        }

        public static void FocusFirstEnabledControl(Visual v)
        {
            IterateFrameworkElementsInVisual(v, FocusFirstEnabledControlProc);
        }

        public static void EnableControls<T>(List<T> l, IterateFrameworkElementProc proc) where T : Visual
        {
            IterateFrameworkElements(l, proc);
        }

        /// <summary>
        /// Always returns false, so every editor in the tree gets validated instead of only the
        /// first.
        /// </summary>
        private static bool DoValidate(FrameworkElement v)
        {
            if (v is BaseEdit)
                ForceValidation(v as BaseEdit);

            return false;
        }

        public static void DoValidateInVisual(Visual v)
        {
            IterateFrameworkElementsInVisual(v, DoValidate);
        }

        /// <summary>
        /// Shared buffer for the collecting callback, which cannot take an argument. Each
        /// GetChildControlList call replaces it with a new list, so lists returned earlier keep
        /// their contents.
        /// </summary>
        private static List<FrameworkElement> ChildControlList;

        public static List<FrameworkElement> GetChildControlList(FrameworkElement parentControl)
        {
            ChildControlList = new List<FrameworkElement>();
            IterateFrameworkElementsInVisual(parentControl, AddBaseControlToChildControlListProc);

            return ChildControlList;
        }

        private static bool AddBaseControlToChildControlListProc(FrameworkElement c)
        {
            ChildControlList.Add(c);
            return false;
        }

        public static T GetControlByTag<T>(List<FrameworkElement> controls, string tag) where T : FrameworkElement
        {
            // Tags are compared by their ToString text. If the first match is not a T, the result
            // is null even when a later match would be.
            return controls.Where(x => x.Tag != null && x.Tag.ToString() == tag).FirstOrDefault() as T;
        }

        public static void HandleNewItem(GridControl g)
        {
            g.Focus();

            var view = g.View as TableView;
            // Turns on a top new-item row only when the view has none, so an existing position is
            // kept.
            if (view != null && view.NewItemRowPosition == NewItemRowPosition.None)
                view.NewItemRowPosition = NewItemRowPosition.Top;

            // Acts as a toggle: from the new-item row focus moves to the first data row, and from
            // anywhere else it moves to the new-item row.
            if (g.View.FocusedRowHandle == GridControl.NewItemRowHandle)
            {
                g.View.FocusedRowHandle = -1;
                g.View.MoveFirstRow();
            }
            else
                g.View.FocusedRowHandle = GridControl.NewItemRowHandle;

            // Only columns whose AllowEditing is explicitly True count; columns left at Default
            // are skipped.
            foreach (GridColumn c in g.Columns)
                if (c.AllowEditing == DevExpress.Utils.DefaultBoolean.True)
                {
                    g.CurrentColumn = c;
                    break;
                }
        }

        public static bool ValidateFloat(ValidationEventArgs e, object value, string fieldName, decimal min, decimal max, bool allowNull = false)
        {
            var validationRule = new FloatValidationRule()
            {
                FieldName = fieldName,
                Minimum = min,
                Maximum = max,
                AllowNullValues = allowNull,
            };

            // A failed rule puts its message on the editor as a critical error; the return value
            // tells the caller whether the value passed.
            var res = validationRule.Validate(value, e.Culture);

            if (!res.IsValid)
                e.SetError(res.ErrorContent, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);

            return res.IsValid;
        }

        public static bool ValidateString(ValidationEventArgs e, object value, string fieldName, bool allowSpaces = true)
        {
            var validationRule = new StringRangeValidationRule()
            {
                FieldName = fieldName,
            };

            var res = validationRule.Validate(value, e.Culture);

            if (!res.IsValid)
                e.SetError(res.ErrorContent, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);

            // A space check runs after the rule. For example, with fieldName "Codigo" and a value
            // of "A B" that passes the rule, the error becomes "Codigo: no puede contener
            // espacios." If the rule already failed, its own message is kept; either way false is
            // returned.
            if (!allowSpaces && value is string && ((string)value).Contains(" "))
            {
                e.SetError(res.IsValid ? (object)(fieldName + ": no puede contener espacios.") : res.ErrorContent, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                return false;
            }

            return res.IsValid;
        }

        public static bool ValidateInt(ValidationEventArgs e, object value, string fieldName, int min, int max)
        {
            var validationRule = new IntegerValidationRule()
            {
                FieldName = fieldName,
                Minimum = min,
                Maximum = max
            };

            var res = validationRule.Validate(value, e.Culture);

            if (!res.IsValid)
                e.SetError(res.ErrorContent, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);

            return res.IsValid;
        }

        /// <summary>
        /// Read-only is applied by disabling each control through IsEnabled, not by setting an
        /// IsReadOnly flag.
        /// </summary>
        public static void SetReadOnlyFileds<T>(List<T> inputs, bool readOnly) where T : FrameworkElement
        {
            if (inputs == null)
                return;

            foreach (T input in inputs)
            {
                var control = (FrameworkElement)input;
                control.IsEnabled = !readOnly;
            }
        }

        public static bool ForceValidation(this BaseEdit edit, DependencyProperty property = null)
        {
            // When no property is given, lookup editors are checked first and use SelectedItem,
            // and text editors use EditValue.
            if (property == null)
            {
                if (edit is LookUpEditBase)
                    property = LookUpEditBase.SelectedItemProperty;
                else if (edit is TextEdit)
                    property = BaseEdit.EditValueProperty;
            }

            if (property != null)
            {
                // Refreshes the editor from its binding source before validating, so DoValidate
                // checks the current bound value instead of stale text.
                var bindingExpression = edit.GetBindingExpression(property);
                if (bindingExpression != null)
                    bindingExpression.UpdateTarget();
            }

            return edit.DoValidate();
        }

        public static void SetValidationRulesActive(this BaseEdit edit, bool isActive, DependencyProperty property = null, bool forceValidate = false)
        {
            if (property == null)
            {
                if (edit is LookUpEditBase)
                    property = LookUpEditBase.SelectedItemProperty;
                else if (edit is TextEdit)
                    property = BaseEdit.EditValueProperty;
            }

            if (property != null)
            {
                var bindingExpression = edit.GetBindingExpression(property);
                // Only rules that implement IValidationRule are switched on or off; other rules on
                // the binding stay as they are.
                foreach (var validationRule in bindingExpression.ParentBinding.ValidationRules.OfType<IValidationRule>())
                    validationRule.IsActive = isActive;

                if (forceValidate)
                    edit.ForceValidation(property);
            }
        }

        public static T TryFindParent<T>(DependencyObject current) where T : class
        {
            // Starts at the parent, so current itself is never returned; null comes back once the
            // visual root is passed without a match.
            DependencyObject parent = VisualTreeHelper.GetParent(current);

            if (parent == null)
                return null;

            if (parent is T)
                return parent as T;
            else
                return TryFindParent<T>(parent);
        }

        /// <summary> 
        /// Finds a descendant element by Uid 
        /// </summary> 
        /// <param name="uid">The Uid of the element to find</param> 
        public static UIElement FindByUid(this DependencyObject parent, string uid)
        {
            // Searches depth-first in child order and returns the first element whose Uid matches.
            // Children that are not UIElements are skipped, along with everything below them.
            int count = VisualTreeHelper.GetChildrenCount(parent);
            if (count == 0)
                return null;

            for (int i = 0; i < count; i++)
            {
                var el = VisualTreeHelper.GetChild(parent, i) as UIElement;
                if (el == null)
                    continue;

                if (el.Uid == uid)
                    return el;

                el = FindByUid(el, uid);
                if (el != null)
                    return el;
            }

            return null;
        }
    }
}

namespace MileLio.Commons.UI.ValidationRules
{
    /// <summary>
    /// A Freezable holding MinLength and MaxLength as dependency properties, with defaults 5 and
    /// 10, so they can be set from bindings and copied into a FloatValidationRule's Minimum and
    /// Maximum.
    /// </summary>
    public class IDValidatorFloatRange : Freezable
    {
        /// <summary>
        /// Copies the current bounds at once; before this call, changes to the bounds are only
        /// stored on this object.
        /// </summary>
        public void SetValidator(FloatValidationRule validator)
        {
            Validator = validator;
            if (validator != null)
            {
                validator.Minimum = (decimal)MinLength;
                validator.Maximum = (decimal)MaxLength;
            }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public static readonly DependencyProperty MinLengthProperty =
            DependencyProperty.Register("MinLength", typeof(int), typeof(IDValidatorFloatRange),
            new FrameworkPropertyMetadata(5, OnMinLengthChanged));

        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int), typeof(IDValidatorFloatRange),
            new FrameworkPropertyMetadata(10, OnMaxLengthChanged));

        public int MinLength
        {
            get { return (int)GetValue(MinLengthProperty); }
            set { SetValue(MinLengthProperty, value); }
        }

        private FloatValidationRule Validator
        {
            get; set;
        }

        /// <summary>
        /// Pushes later bound changes into the attached rule so its range follows the property.
        /// </summary>
        private static void OnMaxLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var idv = (IDValidatorFloatRange)d;
            if (idv.Validator != null)
            {
                idv.Validator.Maximum = (int)e.NewValue;
            }
        }

        private static void OnMinLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var idv = (IDValidatorFloatRange)d;
            if (idv.Validator != null)
            {
                idv.Validator.Minimum = (int)e.NewValue;
            }
        }
        /// <summary>
        /// Freezable needs this factory to create the copies it makes when cloning or freezing.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new IDValidatorFloatRange();
        }
    }
}
