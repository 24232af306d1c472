// Stand-in for MaterialDesignThemes (MaterialDesignThemes.Wpf): dialog host, pack icon, snackbar and its message queue.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    /// <summary>Wraps content and holds a dialog (<see cref="DialogContent"/>) that <see cref="OpenDialogCommand"/> opens.</summary>
    public class DialogHost : ContentControl
    {
        public static readonly RoutedCommand OpenDialogCommand = new RoutedCommand("OpenDialog", typeof(DialogHost));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            "DialogContent", typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(DialogHost), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DialogHost()
        {
            // The command parameter is ignored in this stub, whereas in the library a parameter
            // passed with OpenDialogCommand becomes the dialog content.
            CommandBindings.Add(new CommandBinding(OpenDialogCommand, (s, e) => IsOpen = true));
        }

        public object DialogContent
        {
            get { return GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
    }

    public enum PackIconKind
    {
        Information,
        ArrowUp,
        ArrowDown,
        Delete,
    }

    /// <summary>Names an icon by <see cref="Kind"/>; the stand-in draws no icons.</summary>
    public class PackIcon : Control
    {
        /// <summary>
        /// Kind is a plain property in this stub, so it cannot be bound or styled, unlike the
        /// library's dependency property.
        /// </summary>
        public PackIconKind Kind { get; set; } = PackIconKind.Information;
    }

    /// <summary>Messages waiting to be shown by the snackbars that use this queue.</summary>
    public class SnackbarMessageQueue
    {
        private static readonly TimeSpan DefaultDuration = TimeSpan.FromSeconds(3);

        internal event Action<object, TimeSpan> MessageEnqueued;

        public void Enqueue(object content, object actionContent, Action<object> actionHandler, object actionArgument,
            bool promote, bool neverConsiderToBeDuplicate, TimeSpan? durationOverride = null)
        {
            MessageEnqueued?.Invoke(content, durationOverride ?? DefaultDuration);
        }
    }

    /// <summary>Gives a new <see cref="SnackbarMessageQueue"/>.</summary>
    public class MessageQueueExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new SnackbarMessageQueue();
        }
    }

    /// <summary>Shows each message of its <see cref="MessageQueue"/> as its content while <see cref="IsActive"/>, for the message's duration.</summary>
    public class Snackbar : ContentControl
    {
        public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(
            "MessageQueue", typeof(SnackbarMessageQueue), typeof(Snackbar), new PropertyMetadata(null, OnMessageQueueChanged));

        private DispatcherTimer _Timer;

        public SnackbarMessageQueue MessageQueue
        {
            get { return (SnackbarMessageQueue)GetValue(MessageQueueProperty); }
            set { SetValue(MessageQueueProperty, value); }
        }

        public bool IsActive { get; set; }

        private void Show(object content, TimeSpan duration)
        {
            // A new message replaces the shown one at once and restarts the timer, unlike the
            // library, which queues messages and shows them in turn.
            _Timer?.Stop();
            Content = content;
            IsActive = true;
            _Timer = new DispatcherTimer { Interval = duration };
            _Timer.Tick += (s, e) =>
            {
                _Timer.Stop();
                IsActive = false;
            };
            _Timer.Start();
        }

        private static void OnMessageQueueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var snackbar = (Snackbar)d;
            if (e.OldValue is SnackbarMessageQueue oldQueue)
                oldQueue.MessageEnqueued -= snackbar.Show;
            if (e.NewValue is SnackbarMessageQueue newQueue)
                newQueue.MessageEnqueued += snackbar.Show;
        }
    }
}
