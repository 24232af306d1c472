/*
 * Provides an attached boolean property that marks a TextBlock as a required field by appending "
 * (*)" to its text when it is set to true and removing it when it is set to false. The change
 * callback edits the text, so the marker follows each change of the value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Util
{
    public static class TextBlockProperties
    {
        public const string TEXTBLOCK_REQUIRED_FIELD_CHAR = " (*)";

        #region Required Field
        public static readonly DependencyProperty RequiredFieldProperty =
           DependencyProperty.RegisterAttached("RequiredField", typeof(bool), typeof(TextBlock), new FrameworkPropertyMetadata(false, OnRequiredFieldChanged));

        public static bool GetRequiredField(DependencyObject d)
        {
            return (bool)d.GetValue(RequiredFieldProperty);
        }

        public static void SetRequiredField(DependencyObject d, bool value)
        {
            d.SetValue(RequiredFieldProperty, value);
        }

        private static void OnRequiredFieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                bool v = (bool)e.NewValue;

                //https://stackoverflow.com/questions/17235749/convert-dependencyobject-to-type
                TextBlock obj = d as TextBlock;

                // Every existing marker is stripped first, so setting true twice still leaves one
                // marker: "Name (*)" becomes "Name" and then "Name (*)".
                obj.Text = obj.Text.Replace(TEXTBLOCK_REQUIRED_FIELD_CHAR, "");

                if (v)
                    obj.Text = obj.Text + TEXTBLOCK_REQUIRED_FIELD_CHAR;
            }
            catch (Exception ex)
            {
                // On a target that is not a TextBlock, obj is null, so the line above throws and
                // the exception ends up here.
                ExceptionHandler.HandleException(ex, d);
            }
        }
        #endregion
    }
}
