/*
 * Builds the message dialogs in one private method, Mostrar. It makes a window with the text and
 * one button per caption given, and returns the index of the button pressed. The public methods
 * only pick the title and captions and turn that index into their result. Each dialog is modal and
 * takes the wait cursor along, so the cursor is paused while the dialog is open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.Interfaces;

namespace MileLio.Commons.Utils
{
    /// <summary>
    /// The program's message and question dialogs. The wait cursor, when given, is set aside while
    /// the dialog is open.
    /// </summary>
    public static class MessageHandler
    {
        /// <param name="detalle">Technical detail shown below the message, when given.</param>
        public static void ShowErrorMessage(Window owner, string message, WaitCursorHelper wait = null, string detalle = null)
        {
            // Two line breaks leave a blank line between the message and the detail. A null or
            // empty detail shows the message alone.
            string texto = string.IsNullOrEmpty(detalle) ? message : message + Environment.NewLine + Environment.NewLine + detalle;
            Mostrar(owner, "Error", texto, wait, "Aceptar");
        }

        public static void ShowInformationMessage(Window owner, string message, WaitCursorHelper wait = null)
        {
            Mostrar(owner, "Información", message, wait, "Aceptar");
        }

        public static void ShowWarningMessage(Window owner, string message, WaitCursorHelper wait = null)
        {
            Mostrar(owner, "Advertencia", message, wait, "Aceptar");
        }

        /// <summary>
        /// True when the user picks the first choice ("Sí" unless given).
        /// </summary>
        public static bool ShowConfirmationMessage(Window owner, string message, WaitCursorHelper wait = null, string yesText = null, string noText = null)
        {
            // The first caption has index 0, so only that button gives true. The second button,
            // Escape, or closing the window all give false.
            return Mostrar(owner, "Confirmación", message, wait, yesText ?? "Sí", noText ?? "No") == 0;
        }

        /// <summary>
        /// Yes for the first choice, No for the second, Cancel for Cancelar or closing the dialog.
        /// </summary>
        public static MessageConfirmationResult ShowConfirmationMessageCancel(Window owner, string message, WaitCursorHelper wait = null, string yesText = null, string noText = null)
        {
            // Cancelar is the last caption and so the cancel button: Escape picks index 2, and
            // closing the window gives -1. Both fall to default and return Cancel.
            switch (Mostrar(owner, "Confirmación", message, wait, yesText ?? "Sí", noText ?? "No", "Cancelar"))
            {
                case 0:
                    return MessageConfirmationResult.Yes;
                case 1:
                    return MessageConfirmationResult.No;
                default:
                    return MessageConfirmationResult.Cancel;
            }
        }

        public static bool ShowConfirmDeleteMessage(Window owner, ISTEntity entity, WaitCursorHelper wait = null)
        {
            // With an entity, the message names its runtime class and ID. For example, a Cliente
            // with ID 12 reads "(Cliente 12)".
            string message = entity == null
                ? "¿Desea eliminar el registro seleccionado?"
                : string.Format("¿Desea eliminar el registro seleccionado ({0} {1})?", entity.GetType().Name, entity.ID);
            return ShowConfirmationMessage(owner, message, wait);
        }

        /// <summary>
        /// Shows the dialog and returns the index of the button pressed, or -1 when it is closed
        /// without pressing one.
        /// </summary>
        private static int Mostrar(Window owner, string titulo, string mensaje, WaitCursorHelper wait, params string[] botones)
        {
            // Stays -1 unless a button's handler sets it, so closing by the title bar returns -1.
            int elegido = -1;
            var ventana = new Window
            {
                Title = titulo,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MinWidth = 320,
                MaxWidth = 640,
                WindowStartupLocation = owner != null && owner.IsLoaded ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            // Only a loaded owner is used, both for centering and as Owner. Otherwise the dialog
            // has no owner and is centered on the screen.
            if (owner != null && owner.IsLoaded)
                ventana.Owner = owner;

            var panelBotones = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            for (int i = 0; i < botones.Length; i++)
            {
                // Holds a separate copy on each pass of the loop, so each handler records its own
                // index and not the final value of i.
                int indice = i;
                // The first button answers Enter. The last answers Escape only when there are two
                // or more buttons, so a lone Aceptar is not also the cancel button.
                var boton = new Button { Content = botones[i], MinWidth = 80, Margin = new Thickness(6, 0, 0, 0), IsDefault = i == 0, IsCancel = i == botones.Length - 1 && botones.Length > 1 };
                boton.Click += (s, e) =>
                {
                    elegido = indice;
                    ventana.Close();
                };
                panelBotones.Children.Add(boton);
            }

            var contenido = new StackPanel { Margin = new Thickness(16) };
            contenido.Children.Add(new TextBlock { Text = mensaje ?? string.Empty, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 16) });
            contenido.Children.Add(panelBotones);
            ventana.Content = contenido;

            // Blocks until the window closes. The extension pauses the wait cursor in the meantime
            // and restores it afterward.
            ventana.ShowWindowDialog(wait);
            return elegido;
        }
    }
}
