/*
 * Collects a set of named inputs from the user in a modal window and hands their values back by
 * name. Callers first queue field descriptions with the Add* methods, and Window_Loaded later
 * turns each one into a DevExpress editor or a supplied user control inside ContentLayoutControl,
 * in the order added. The shared Fields list links the stages: Window_Loaded records each created
 * editor in it, Accept_Click copies the editors' values back into it, and GetFieldValue reads from
 * it. The Set* helpers find rendered editors through the Uid assigned at load time, so they only
 * work once the window has loaded.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// Interaction logic for MessageInputPopup.xaml
    /// </summary>
    public partial class MessageInputPopup : Window
    {
        /// <summary>
        /// Holds one entry per Add* call in display order; Cancel_Click replaces it with an empty
        /// list, after which GetFieldValue returns null for every name.
        /// </summary>
        public List<MessageInputField> Fields { get; private set; }

        /// <summary>
        /// Chooses how Accept_Click reports an exception: shown in the error line when true, passed
        /// to ExceptionHandler otherwise.
        /// </summary>
        private readonly bool _livianaConManejoErrores;

        /// <summary>
        /// When isEditable is false the whole field group is disabled and Accept is disabled. If
        /// cancel is disabled too, Window_Closing refuses every close, so the dialog cannot be
        /// closed. confirmarSolo shows the Accept button alone, unless mostrarBotonCancelar shows
        /// Cancel too. With livianaConManejoErrores an error while accepting is shown in the error
        /// line and the popup stays open.
        /// </summary>
        public MessageInputPopup(string title, string titleTip = null, bool isEditable = true, bool CanCancel = true, bool confirmarSolo = false, bool mostrarBotonCancelar = false, bool livianaConManejoErrores = false)
        {
            _livianaConManejoErrores = livianaConManejoErrores;
            Fields = new List<MessageInputField>();
            InitializeComponent();
            // The tip line starts hidden and is only shown when a non-blank titleTip is given; a
            // blank title leaves the window's existing Title as it is.
            LblTitle.Visibility = Visibility.Collapsed;
            if (!StringUtils.IsNullOrWhiteSpace(titleTip))
            {
                LblTitle.Text = titleTip;
                LblTitle.Visibility = Visibility.Visible;
            }
            if (!StringUtils.IsNullOrWhiteSpace(title))
            {
                Title = title;
            }

            if (!isEditable)
                BtnAccept.IsEnabled = false;

            if (!CanCancel)
            {
                BtnCancel.IsEnabled = false;
                BtnCancel.Visibility = Visibility.Collapsed;
            }

            // confirmarSolo hides Cancel only when mostrarBotonCancelar is false; the button stays
            // enabled, so Window_Closing still allows closing.
            if (confirmarSolo && !mostrarBotonCancelar)
                BtnCancel.Visibility = Visibility.Collapsed;

            ContentLayoutControl.IsEnabled = isEditable;

        }



        /// <summary>
        /// Only queues a description; no control exists until Window_Loaded runs, so fields must be
        /// added before the window is shown. A repeated name breaks into an attached debugger or is
        /// reported, but the field is still added, and name lookups then find only the first entry
        /// with that name.
        /// </summary>
        private void AddField(string name, string tooltip, bool isDescripcion, bool isBool, bool isRequerido, MaskType? maskType, string mask, IList comboSource, string comboDisplayMember, object initialValue, bool readOnly, LookUpColumnCollection lookupColumns = null, UserControl control = null, bool isLabel = false, EditValueChangingEventHandler editValueChanging = null, EditValueChangedEventHandler editValueChanged = null, bool moveNextControlOnEnter = true)
        {
            if (Fields.Where(x => x.Name == name).Any())
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                else ErrorReporter.ReportError(string.Concat("Agregando 2 veces el campo ", name, " en MessageInputPopup Line: 64 "), "AddField repetido");
            }

            var field = new MessageInputField { Name = name, ToolTip = tooltip, IsDescripcion = isDescripcion, IsBool = isBool, IsLabel = isLabel, IsRequerido = isRequerido, MaskType = maskType, Mask = mask, ComboSource = comboSource, ComboDisplayMember = comboDisplayMember, IsReadOnly = readOnly, LookupColumns = lookupColumns, CustomControl = control, EditValueChanging = editValueChanging, EditValueChanged = editValueChanged, MoveToNextControlOnEnter = moveNextControlOnEnter };
            // Value starts as the initial value; it is overwritten by the editor's value only when
            // Accept is pressed.
            field.Value = initialValue;
            Fields.Add(field);
        }


        /// <summary>
        /// Passes the caller's value as the initial value, so it is shown in the editor and
        /// returned unchanged by GetFieldValue until Accept copies the edited text back.
        /// </summary>
        public void AddTextField(string name, string tooltip, bool requeido = false, MaskType? maskType = null, string mask = null, object outputValue = null, bool readOnly = false, EditValueChangingEventHandler editValueChanging = null, EditValueChangedEventHandler editValueChanged = null)
        {
            AddField(name, tooltip, false, false, requeido, maskType, mask, null, null, outputValue, readOnly, editValueChanging: editValueChanging, editValueChanged: editValueChanged);
        }

        /// <summary>
        /// Unlike the other fields, Enter does not move to the next control here by default,
        /// because moveToNextControlOnEnter defaults to false.
        /// </summary>
        public void AddDescripcionField(string name, string tooltip = null, bool requeido = false, MaskType? maskType = null, string mask = null, object initialValue = null, bool readOnly = false, EditValueChangingEventHandler editValueChanging = null, EditValueChangedEventHandler editValueChanged = null, bool moveToNextControlOnEnter = false)
        {
            AddField(name, tooltip, true, false, requeido, maskType, mask, null, null, initialValue, readOnly, editValueChanging: editValueChanging, editValueChanged: editValueChanged, moveNextControlOnEnter: moveToNextControlOnEnter);
        }

        public void AddDateField(string name, string tooltip, bool requeido = false, string mask = null, object initialValue = null, bool readOnly = false, EditValueChangingEventHandler editValueChanging = null, EditValueChangedEventHandler editValueChanged = null)
        {
            // A blank mask falls back to day/month/year; MaskType.DateTime is what makes
            // Window_Loaded build a DateEdit for this field.
            if (StringUtils.IsNullOrWhiteSpace(mask)) mask = "dd/MM/yyyy";
            AddField(name, tooltip, false, false, requeido, MaskType.DateTime, mask, null, null, initialValue, readOnly, editValueChanging: editValueChanging, editValueChanged: editValueChanged);
        }

        public void AddComboField(string name, string tooltip, bool requeido, IList itemsSource, string displayMember = null, object initialValue = null, bool readOnly = false, EditValueChangingEventHandler editValueChanging = null, EditValueChangedEventHandler editValueChanged = null)
        {
            AddField(name, tooltip, false, false, requeido, null, null, itemsSource, displayMember, initialValue, readOnly, editValueChanging: editValueChanging, editValueChanged: editValueChanged);
        }

        /// <summary>
        /// Supplying columns is what makes Window_Loaded build a LookUpEditExtended instead of a
        /// plain ComboBoxEdit.
        /// </summary>
        public void AddLookupEditExtendedField(string name, string tooltip, bool requeido, IList itemsSource, string displayMember, LookUpColumnCollection columns, object initialValue = null, bool readOnly = false, EditValueChangingEventHandler editValueChanging = null, EditValueChangedEventHandler editValueChanged = null)
        {
            AddField(name, tooltip, false, false, requeido, null, null, itemsSource, displayMember, initialValue, readOnly, columns, editValueChanging: editValueChanging, editValueChanged: editValueChanged);
        }

        public void AddBoolField(string name, string tooltip, bool initialValue = false, bool readOnly = false, EditValueChangingEventHandler editValueChanging = null, EditValueChangedEventHandler editValueChanged = null)
        {
            // Bool fields are always passed as required, so Window_Loaded attaches txt_Validate to
            // their check box.
            AddField(name, tooltip, false, true, true, null, null, null, null, initialValue: initialValue, readOnly: readOnly, editValueChanging: editValueChanging, editValueChanged: editValueChanged);
        }


        /// <summary>
        /// The control is placed as given; its value is read from its Content, and it never gets an
        /// Editor, so Accept_Click does not touch its Value.
        /// </summary>
        public void AddCustomField(string name, string tooltip, bool requeido, UserControl control, MaskType? maskType = null, string mask = null, object initialValue = null, bool readOnly = false)
        {
            AddField(name, tooltip, false, false, requeido, maskType, mask, null, null, initialValue, readOnly, control: control);
        }

        public void AddLabel(string name, string tooltip, string value = null)
        {
            // A label is a read-only text field, so Window_Loaded disables its editor and never
            // picks it for first focus.
            AddField(name, tooltip, false, false, false, null, null, null, null, value, true, isLabel: true);
        }

        public void AddTextBlock(TextBlock textBlock)
        {
            // Added to the layout at once, while queued fields are added only on load, so a text
            // block added before showing appears above all the fields.
            ContentLayoutControl.Children.Add(textBlock);
        }



        /// <summary>
        /// Returns the first field with that name, or null when none matches. For a plain field
        /// this is the initial value until Accept, then the accepted editor value; for a custom
        /// control it is the control's current Content.
        /// </summary>
        public object GetFieldValue(string name)
        {

            var field = Fields.Where(x => x.Name == name).FirstOrDefault();
            if (field != null)
                return field.CustomControl == null ? field.Value : field.CustomControl.Content;
            else
                return null;

        }

        /// <summary>
        /// Always resets the line first, so passing null or blank text hides any previous error and
        /// only updates the font size.
        /// </summary>
        public void SetError(string message, int fontSize = 12)
        {
            LblError.Visibility = Visibility.Collapsed;
            LblError.Text = "";
            LblError.FontSize = fontSize;
            if (!StringUtils.IsNullOrWhiteSpace(message))
            {
                LblError.Visibility = Visibility.Visible;
                LblError.Text = message;
            }
        }

        /// <summary>
        /// Works like SetError on the info line: blank text hides it, other text replaces what was
        /// shown.
        /// </summary>
        public void SetInfo(string message, int fontSize = 12)
        {
            LblInfo.Visibility = Visibility.Collapsed;
            LblInfo.Text = "";
            LblInfo.FontSize = fontSize;
            if (!StringUtils.IsNullOrWhiteSpace(message))
            {
                LblInfo.Visibility = Visibility.Visible;
                LblInfo.Text = message;
            }
        }


        #region CARGA
        /// <summary>
        /// Builds one LayoutItem per field, labelled with its name. The editor type is chosen in
        /// this order: a custom control wins; with a combo source, columns pick LookUpEditExtended
        /// and no columns pick ComboBoxEdit; without one, DateTime mask picks DateEdit, IsBool
        /// picks CheckEdit, and anything else gets a TextEdit styled as description, label or plain
        /// text. For example, a field added with AddDateField and no combo source becomes a
        /// DateEdit with the day/month/year mask.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Receives the first editable field, or the first custom control even if an
                // earlier field was read-only, and is focused after load.
                Control fstField = null;
                foreach (var field in Fields)
                {
                    //Creo contenedor
                    LayoutItem layoutItem = new LayoutItem { Label = field.Name, ToolTip = field.ToolTip };

                    if (field.CustomControl == null)
                    {
                        //Creo campo
                        BaseEdit txt = null;
                        if (field.ComboSource == null)
                        {
                            if (field.MaskType == MaskType.DateTime)
                            {
                                txt = new DateEdit();
                                txt.Style = Application.Current.FindResource("CampoBaseEditDX") as Style;
                            }
                            else
                            {
                                if (field.IsBool)
                                {
                                    txt = new CheckEdit { IsThreeState = false };
                                    txt.Style = Application.Current.FindResource("campoChkBoxDX") as Style;
                                }
                                else
                                {
                                    txt = new TextEdit();
                                    if (field.IsDescripcion)
                                        txt.Style = Application.Current.FindResource("CampoDescripcionDX") as Style;
                                    else if (field.IsLabel)
                                    {
                                        (txt as TextEdit).ShowBorder = false;
                                        (txt as TextEdit).Background = Brushes.Transparent;
                                        (txt as TextEdit).TextWrapping = TextWrapping.WrapWithOverflow;
                                        (txt as TextEdit).FontSize = 14;
                                        (txt as TextEdit).FontWeight = FontWeights.ExtraBold;
                                    }
                                    else
                                        txt.Style = Application.Current.FindResource("CampoTextoDX") as Style;


                                }
                            }
                        }
                        else
                        {
                            if (field.LookupColumns == null)
                            {
                                ComboBoxEdit cmbCombo = new ComboBoxEdit();
                                cmbCombo.Style = Application.Current.FindResource("CampoComboDX") as Style;
                                cmbCombo.AutoComplete = true;
                                cmbCombo.ItemsSource = field.ComboSource;
                                // An optional combo turns on custom items, while a required combo
                                // relies on txt_Validate instead.
                                if (!field.IsRequerido)
                                    cmbCombo.ShowCustomItems = true;
                                if (field.ComboDisplayMember != null)
                                    cmbCombo.DisplayMember = field.ComboDisplayMember;
                                // With exactly one item in the source, that item is preselected; a
                                // non-null initial Value set below still replaces it.
                                if (field.ComboSource.Count == 1)
                                    cmbCombo.SelectedIndex = 0;

                                txt = cmbCombo;
                            }
                            else
                            {
                                LookUpEditExtended cmbCombo = new LookUpEditExtended();
                                cmbCombo.Style = Application.Current.FindResource("CampoLookUpExtended") as Style;
                                cmbCombo.ItemsSource = field.ComboSource;
                                if (field.ComboDisplayMember != null)
                                    cmbCombo.DisplayMember = field.ComboDisplayMember;
                                cmbCombo.Columns = field.LookupColumns;
                                if (field.ComboSource.Count == 1)
                                    cmbCombo.SelectedIndex = 0;
                                txt = cmbCombo;

                            }

                        }
                        // Applied to any editor deriving from TextEdit, which includes DateEdit
                        // and ComboBoxEdit; a missing mask type falls back to the enum's default
                        // value.
                        if (!StringUtils.IsNullOrWhiteSpace(field.Mask) && txt is TextEdit)
                        {
                            (txt as TextEdit).Mask = field.Mask;
                            (txt as TextEdit).MaskType = field.MaskType.GetValueOrDefault();
                            (txt as TextEdit).MaskUseAsDisplayFormat = true;
                        }
                        if (field.IsRequerido)
                            txt.Validate += new ValidateEventHandler(txt_Validate);
                        if (field.IsReadOnly)
                            txt.IsEnabled = false;
                        // A null Value leaves the editor's own default, such as a preselected
                        // single combo item.
                        if (field.Value != null)
                            txt.EditValue = field.Value;
                        field.Editor = txt;
                        txt.MinWidth = 45;
                        txt.MaxWidth = 9999;
                        // Tag feeds the field name into txt_Validate's message, and Uid is what
                        // the Set* helpers search for.
                        txt.Tag = field.Name;
                        txt.Uid = field.Name;
                        if (fstField == null && !field.IsReadOnly)
                            fstField = txt;
                        layoutItem.Content = txt;

                        if (field.EditValueChanging != null)
                            txt.EditValueChanging += field.EditValueChanging;
                        if (field.EditValueChanged != null)
                            txt.EditValueChanged += field.EditValueChanged;
                        // Handlers are attached here only because this is where the editor is
                        // created; re-running load would add them again.
                        txt.PreviewKeyDown += new KeyEventHandler(txt_PreviewKeyDown);
                    }
                    else
                    {
                        //Si es un control personalizado
                        if (fstField == null)
                            fstField = field.CustomControl;
                        field.CustomControl.Tag = field.Name;
                        field.CustomControl.Uid = field.Name;
                        layoutItem.Content = field.CustomControl;
                        field.CustomControl.PreviewKeyDown += CustomControl_PreviewKeyDown;
                    }

                    ContentLayoutControl.Children.Add(layoutItem);
                }

                if (fstField != null)
                {
                    // Deferred to Background priority so focus is set after the newly added items
                    // have been laid out.
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        fstField.Focus();
                    }));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }



        /// <summary>
        /// Enter inside a custom control is consumed and moves focus to the next element after the
        /// focused one, or after the control itself when nothing inside has keyboard focus.
        /// </summary>
        private void CustomControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                var focused = (Keyboard.FocusedElement as UIElement) ?? (sender as UIElement);
                if (focused != null)
                    focused.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Finds the field by comparing each Editor with the sender; Enter is consumed only when
        /// that field allows moving on, and focus stays put while the editor shows a validation
        /// error.
        /// </summary>
        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var baseEdit = sender as BaseEdit;
            if (baseEdit == null) return;

            var field = Fields.Where(x => x.Editor == sender).FirstOrDefault();
            if (e.Key == Key.Return && field != null && field.MoveToNextControlOnEnter)
            {
                e.Handled = true;
                if (!baseEdit.HasValidationError)
                    (baseEdit as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }

        }

        /// <summary>
        /// Rejects null and values whose text is blank with a critical error naming the field from
        /// the editor's Tag; any other value passes.
        /// </summary>
        private void txt_Validate(object sender, ValidationEventArgs e)
        {
            if (e.Value == null || StringUtils.IsNullOrWhiteSpace(e.Value.ToString()))
            {
                var txtSender = e.Source as TextEdit;
                e.SetError(StringUtils.FormatString(Labels.Validation_EmptyField, txtSender.Tag), DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
            }
        }
        #endregion CARGA

        #region BOTONES

        /// <summary>
        /// Copies each created editor's EditValue into Value before setting DialogResult, so
        /// GetFieldValue returns the edited values after a true result. Setting DialogResult closes
        /// a modal window; in WPF it throws if the window was not shown as a dialog, which lands in
        /// the catch below.
        /// </summary>
        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var field in Fields)
                {
                    if (field.Editor != null)
                        field.Value = field.Editor.EditValue;
                }
                DialogResult = true;
            }
            catch (Exception ex)
            {
                if (_livianaConManejoErrores)
                    SetError(ex.Message);
                else
                    ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Clearing Fields before closing means callers get no values back after a cancel.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Fields = new List<MessageInputField>();
                DialogResult = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        #endregion BOTONES

        #region HELPERS

        /// <summary>
        /// Looks up the control by the Uid written in Window_Loaded, so calling before load or with
        /// an unknown name throws. Custom controls also carry the Uid but are not BaseEdit, so they
        /// throw too.
        /// </summary>
        public void SetValor(string control, object valor)
        {
            var parentControl = UIHelper.FindByUid(ContentLayoutControl, control);
            if (parentControl == null) throw new ErrorDeProgramacionException(StringUtils.FormatString("No se encontró el control  {0}", control));

            var field = Fields.Where(x => x.Name.Equals(control)).FirstOrDefault();

            if (parentControl is BaseEdit)
                (parentControl as BaseEdit).EditValue = valor;
            else
                throw new ErrorDeProgramacionException(StringUtils.FormatString("El control {0} debe ser BaseEdit para llamar a SetValor", control));

        }

        /// <summary>
        /// Sets the editor's IsReadOnly, which is separate from the IsEnabled switch Window_Loaded
        /// uses for read-only fields.
        /// </summary>
        public void SetFieldReadOnly(string control, bool readOnly)
        {
            var parentControl = UIHelper.FindByUid(ContentLayoutControl, control);
            if (parentControl == null) throw new ErrorDeProgramacionException(StringUtils.FormatString("No se encontró el control  {0}", control));

            if (parentControl is BaseEdit)
                (parentControl as BaseEdit).IsReadOnly = readOnly;
            else
                throw new ErrorDeProgramacionException(StringUtils.FormatString("El control {0} debe ser BaseEdit para llamar a SetFieldReadOnly", control));
        }

        /// <summary>
        /// Only combo and lookup editors can take a new source; the field's ComboSource is not
        /// updated, so the single-item preselection made at load is not repeated.
        /// </summary>
        public void SetItemSource(string control, IList valor)
        {
            var parentControl = UIHelper.FindByUid(ContentLayoutControl, control);
            if (parentControl == null) throw new ErrorDeProgramacionException(StringUtils.FormatString("No se encontró el control  {0}", control));

            if (parentControl is ComboBoxEdit)
                (parentControl as ComboBoxEdit).ItemsSource = valor;
            else if (parentControl is LookUpEditExtended)
                (parentControl as LookUpEditExtended).ItemsSource = valor;
            else
                throw new ErrorDeProgramacionException(StringUtils.FormatString("El control {0} debe ser ComboBoxEdit o LookUpEditExtended para llamar a SetItemSource", control));

        }


        /// <summary>
        /// Blank text keeps the current caption.
        /// </summary>
        public void SetCancelButtonText(string Content)
        {
            if (String.IsNullOrWhiteSpace(Content)) return;
            BtnCancel.Content = Content;
        }

        /// <summary>
        /// While Cancel is disabled, any close without a true DialogResult is cancelled; Accept's
        /// true result still closes the window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if ((!BtnCancel.IsEnabled) && !DialogResult.GetValueOrDefault())
                e.Cancel = true;
        }
        #endregion HELPERS





        /// <summary>
        /// Holds one queued field: the settings from the Add* methods, the editor created for it on
        /// load, and the value read back on Accept.
        /// </summary>
        public class MessageInputField
        {
            public string Name { get; set; }
            /// <summary>
            /// Starts as the initial value and is replaced by the editor's EditValue on Accept; not
            /// used for custom controls, whose value comes from CustomControl.Content.
            /// </summary>
            public object Value { get; set; }
            public string ToolTip { get; set; }
            public bool IsDescripcion { get; set; }

            public bool IsBool { get; set; }
            public bool IsLabel { get; set; }
            public bool IsRequerido { get; set; }
            public MaskType? MaskType { get; set; }
            public string Mask { get; set; }
            public IList ComboSource { get; set; }
            public string ComboDisplayMember { get; set; }
            /// <summary>
            /// Null until Window_Loaded runs, and stays null for custom controls; Accept_Click and
            /// txt_PreviewKeyDown rely on it to match editors to fields.
            /// </summary>
            public BaseEdit Editor { get; set; }
            public bool IsReadOnly { get; set; }
            public LookUpColumnCollection LookupColumns { get; set; }
            public UserControl CustomControl { get; set; }
            /// <summary>
            /// When false, Enter in this field is not consumed by txt_PreviewKeyDown and reaches
            /// the editor.
            /// </summary>
            public bool MoveToNextControlOnEnter { get; set; }

            /// <summary>
            /// Attached to the editor on load, so replacing these afterwards has no effect on an
            /// already shown window.
            /// </summary>
            public EditValueChangingEventHandler EditValueChanging { get; set; }
            public EditValueChangedEventHandler EditValueChanged { get; set; }

        }
    }


}
