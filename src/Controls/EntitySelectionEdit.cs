using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// Picks an entity: the user types its code and presses Enter (SerachEntityByCode finds it),
    /// or presses F3 or the button (SearchButtonClick opens a search). Entity holds the result and
    /// EntityChanged reports each change.
    /// </summary>
    public class EntitySelectionEdit : UserControl
    {
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register(
            "Entity", typeof(object), typeof(EntitySelectionEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEntityChanged));

        private readonly Button _searchButton;
        private bool _hasMaxWidth;

        public event EventHandler<EntityChangeEventArgs> EntityChanged;

        public event SearchEntityByCodeHandler SerachEntityByCode;

        public event SearchButtonClickHandler SearchButtonClick;

        /// <summary>
        /// Other names of SearchButtonClick and SerachEntityByCode, which some views use.
        /// </summary>
        public event SearchButtonClickHandler SearchClick
        {
            add { SearchButtonClick += value; }
            remove { SearchButtonClick -= value; }
        }

        public event SearchEntityByCodeHandler SearchByCode
        {
            add { SerachEntityByCode += value; }
            remove { SerachEntityByCode -= value; }
        }

        public EntitySelectionEdit()
        {
            ButtonEdit = new ButtonEdit();
            ButtonEdit.ToolTip = Properties.Labels.EntitySelectionEdit_Tooltip;
            ButtonEdit.PreviewKeyDown += ButtonEdit_PreviewKeyDown;
            ButtonEdit.Validate += ButtonEdit_Validate;

            _searchButton = new Button() { Content = "...", Width = 24, Margin = new Thickness(2, 0, 0, 0), Focusable = false };
            _searchButton.Click += SearchButton_Click;

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(_searchButton, Dock.Right);
            panel.Children.Add(_searchButton);
            panel.Children.Add(ButtonEdit);
            Content = panel;
        }

        public ButtonEdit ButtonEdit { get; private set; }

        public object Entity
        {
            get { return GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        /// <summary>
        /// A required edit fails validation while it holds no entity.
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// When true the edit is at most 250 wide instead of taking all the room it gets.
        /// </summary>
        public bool HasMaxWidth
        {
            get { return _hasMaxWidth; }
            set
            {
                _hasMaxWidth = value;
                MaxWidth = value ? 250 : double.PositiveInfinity;
            }
        }

        /// <summary>
        /// When true a code that finds nothing shows no message.
        /// </summary>
        public bool AvoidNotFoundMessage { get; set; }

        private static void OnEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EntitySelectionEdit edit = (EntitySelectionEdit)d;
            edit.SetInputText(e.NewValue != null ? e.NewValue.ToString() : null);
            if (edit.EntityChanged != null)
                edit.EntityChanged(edit, new EntityChangeEventArgs(e.NewValue));
            if (edit.Required)
                edit.ForceValidate();
        }

        /// <summary>
        /// Shows text in the edit without changing Entity.
        /// </summary>
        public void SetInputText(string text)
        {
            ButtonEdit.EditValue = text;
        }

        /// <summary>
        /// Empties the edit and its validation error; Entity is left as it is.
        /// </summary>
        public void Clean()
        {
            ButtonEdit.EditValue = null;
            ButtonEdit.ClearError();
        }

        public bool ForceValidate()
        {
            return ButtonEdit.DoValidate();
        }

        /// <summary>
        /// Looks up the typed code; an empty code clears Entity.
        /// </summary>
        public void SearchCode(WaitCursorHelper wait)
        {
            string code = StringUtils.ToStringOrEmpty(ButtonEdit.EditValue).Trim();
            if (code.Length == 0)
            {
                Entity = null;
                return;
            }

            if (SerachEntityByCode == null)
                return;

            object found = SerachEntityByCode(code, wait);
            if (found != null)
                Entity = found;
            else if (!AvoidNotFoundMessage)
                MessageHandler.ShowInformationMessage(Window.GetWindow(this), "No se encontró el código " + code + ".", wait);
        }

        private void Search(WaitCursorHelper wait)
        {
            if (SearchButtonClick == null)
                return;

            object found = SearchButtonClick(wait);
            if (found != null)
                Entity = found;
        }

        private void ButtonEdit_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    using (WaitCursorHelper wait = new WaitCursorHelper(this))
                    {
                        SearchCode(wait);
                    }
                }
                else if (e.Key == Key.F3)
                {
                    using (WaitCursorHelper wait = new WaitCursorHelper(this))
                    {
                        Search(wait);
                    }
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    Search(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ButtonEdit_Validate(object sender, ValidationEventArgs e)
        {
            if (Required && Entity == null)
                e.SetError("Debe seleccionar un valor.");
        }
    }
}
