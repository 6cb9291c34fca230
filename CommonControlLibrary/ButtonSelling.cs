/*
 * Builds a button whose content is a vertical stack of three centred text blocks, each bound to
 * one of the button's own Text1, Text2 and Text3 dependency properties. Setting a property, in
 * code or through a binding, updates its line.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CommonControlLibrary
{
    /// <summary>
    /// A product button: three lines of text, one above the other.
    /// </summary>
    public class ButtonSelling : Button
    {
        /// <summary>
        /// No metadata is given, so each text defaults to null and its line stays empty until set.
        /// </summary>
        public static readonly DependencyProperty Text1Property = DependencyProperty.Register(nameof(Text1), typeof(string), typeof(ButtonSelling));
        public static readonly DependencyProperty Text2Property = DependencyProperty.Register(nameof(Text2), typeof(string), typeof(ButtonSelling));
        public static readonly DependencyProperty Text3Property = DependencyProperty.Register(nameof(Text3), typeof(string), typeof(ButtonSelling));

        public ButtonSelling()
        {
            var lines = new StackPanel();
            foreach (var property in new[] { Text1Property, Text2Property, Text3Property })
            {
                var line = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
                // Binding by the registered name with the button itself as source keeps each line
                // in step with its property, and the loop order puts Text1 on top.
                line.SetBinding(TextBlock.TextProperty, new Binding(property.Name) { Source = this });
                lines.Children.Add(line);
            }
            Content = lines;
            Padding = new Thickness(10, 4, 10, 4);
        }

        public string Text1 { get => (string)GetValue(Text1Property); set => SetValue(Text1Property, value); }
        public string Text2 { get => (string)GetValue(Text2Property); set => SetValue(Text2Property, value); }
        public string Text3 { get => (string)GetValue(Text3Property); set => SetValue(Text3Property, value); }
    }
}
