/*
 * Attached properties that let a `TextBlock` show a small HTML-like markup: `<b>`, `<a href>` and
 * `<font color>` become `Run` and `Hyperlink` inlines. Setting `Text` or `UnColoredText` passes
 * the string to `SetTextToTextBlock`; the second form drops colors. Setting `Command` stores the
 * command for that `TextBlock` in a weak table. A clicked link whose URI starts with "cmd:" runs
 * the stored command of its parent `TextBlock`, and any other URI is passed to `Process.Start`.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace JalraLia.NET.Common.Utils
{
    public static class NavigationServiceHTML
    {
        /// <summary>
        /// Each change re-renders the whole `TextBlock` through `OnTextChanged`.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(NavigationServiceHTML),
                new PropertyMetadata(null, OnTextChanged));

        public static readonly DependencyProperty UnColoredTextProperty =
           DependencyProperty.RegisterAttached("UnColoredText", typeof(string), typeof(NavigationServiceHTML),
               new PropertyMetadata(null, OnUnColoredTextChanged));

        /// <summary>
        /// The command is not read from the property on click; `OnCommandChanged` copies it into
        /// `_registeredCommands`, which `OnUrlClick` then queries.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(NavigationServiceHTML),
                new PropertyMetadata(null, OnCommandChanged));

        /// <summary>
        /// Holds the Command of each TextBlock only as long as the TextBlock itself lives.
        /// </summary>
        private static ConditionalWeakTable<TextBlock, ICommand> _registeredCommands = new ConditionalWeakTable<TextBlock, ICommand>();

        public static string GetText(DependencyObject d)
        {
            return d.GetValue(TextProperty) as string;
        }

        public static void SetText(DependencyObject d, string value)
        {
            d.SetValue(TextProperty, value);
        }

        public static string GetUnColoredText(DependencyObject d)
        {
            return d.GetValue(UnColoredTextProperty) as string;
        }

        public static void SetUnColoredText(DependencyObject d, string value)
        {
            d.SetValue(UnColoredTextProperty, value);
        }

        public static ICommand GetCommand(DependencyObject d)
        {
            return d.GetValue(CommandProperty) as ICommand;
        }

        public static void SetCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Tags are parsed in three passes in a fixed order: bold, then links, then fonts. Each
        /// pass sees only the text left after the last tag of the previous pass. Markup must
        /// therefore come in that order: a link written before a bold tag ends up as raw text
        /// inside a plain `Run`. Tags must be spelled exactly as searched for, and each needs its
        /// closing tag. Otherwise `Substring` receives -1 and throws `ArgumentOutOfRangeException`.
        /// </summary>
        public static void SetTextToTextBlock(TextBlock text_block, string new_text, bool useColors = true)
        {
            // A null target or a null or blank text clears any existing inlines and stops there.
            if (text_block == null || string.IsNullOrWhiteSpace(new_text))
            {
                text_block?.Inlines.Clear();
                return;
            }

            if (string.IsNullOrEmpty(new_text))
                return;

            bool has_tags = false;
            text_block.Inlines.Clear();

            // The offsets 3 and 4 are the lengths of "<b>" and "</b>". For "x <b>y</b> z", the
            // text "x " becomes a plain `Run`, "y" becomes a bold `Run`, and " z" is what remains.
            var position = new_text.IndexOf("<b>");
            while (position != -1)
            {
                has_tags = true;
                text_block.Inlines.Add(new Run(new_text.Substring(0, position)));
                new_text = new_text.Substring(position + 3, new_text.Length - position - 3);
                var end = new_text.IndexOf("</b>");
                var cur_text = new_text.Substring(0, end);
                new_text = new_text.Substring(end + 4, new_text.Length - end - 4);
                var run = new Run(cur_text);
                run.FontWeight = FontWeights.Bold;
                text_block.Inlines.Add(run);

                position = new_text.IndexOf("<b>");
            }

            position = new_text.IndexOf("<a href");
            while (position != -1)
            {
                has_tags = true;
                text_block.Inlines.Add(new Run(new_text.Substring(0, position)));
                // The offset 9 skips `<a href="`. The URL runs to the next quote, and +2 skips the
                // closing `">`. For `<a href="cmd:go">Run</a>`, the URI is "cmd:go" and the link
                // text is "Run". `new Uri` throws on a string that is not an absolute URI.
                new_text = new_text.Substring(position + 9, new_text.Length - position - 9);
                var find = new_text.IndexOf("\"");
                var cur_text = new_text.Substring(0, find);
                new_text = new_text.Substring(find + 2, new_text.Length - find - 2);
                find = new_text.IndexOf("</a>");
                var text = new_text.Substring(0, find);
                new_text = new_text.Substring(find + 4, new_text.Length - find - 4);
                var link = new Hyperlink(new Run(text));
                link.NavigateUri = new Uri(cur_text);
                link.Click += OnUrlClick;
                text_block.Inlines.Add(link);

                position = new_text.IndexOf("<a href");
            }

            position = new_text.IndexOf("<font color");
            while (position != -1)
            {
                has_tags = true;
                text_block.Inlines.Add(new Run(new_text.Substring(0, position)));
                // The offset 13 skips `<font color="`, the offset 7 is the length of "</font>",
                // and +2 skips `">` as with links.
                new_text = new_text.Substring(position + 13, new_text.Length - position - 13);
                var find = new_text.IndexOf("\"");
                var color = new_text.Substring(0, find);
                // An empty or blank color falls back to "#00000000", which `ColorConverter` reads
                // as ARGB with zero alpha.
                if (string.IsNullOrWhiteSpace(color))
                    color = "#00000000";
                new_text = new_text.Substring(find + 2, new_text.Length - find - 2);
                find = new_text.IndexOf("</font>");
                var text = new_text.Substring(0, find);
                new_text = new_text.Substring(find + 7, new_text.Length - find - 7);
                Run newRun;
                // The color is parsed only when `useColors` is true. With colors off, even an
                // unparsable color value renders the text in the default foreground.
                if (useColors)
                    newRun = new Run(text)
                    {
                        Foreground = new System.Windows.Media.SolidColorBrush(
                        (Color)System.Windows.Media.ColorConverter.ConvertFromString(color))
                    };
                else
                    newRun = new Run(text);

                text_block.Inlines.Add(newRun);

                position = new_text.IndexOf("<font color");
            }

            if (!has_tags)
                text_block.Inlines.Clear();

            // The text after the last tag, or the whole string when there are no tags, always
            // becomes the final `Run`.
            text_block.Inlines.Add(new Run(new_text));


        }

        /// <summary>
        /// On a target that is not a `TextBlock`, `block` is null and `SetTextToTextBlock` only
        /// returns.
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var block = d as TextBlock;
            var new_text = e.NewValue as string;
            SetTextToTextBlock(block, new_text);
        }

        private static void OnUnColoredTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var block = d as TextBlock;
            var new_text = e.NewValue as string;
            SetTextToTextBlock(block, new_text, false);
        }


        /// <summary>
        /// A null value or a non-TextBlock target still adds an entry; a null TextBlock key makes
        /// the table throw.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var block = d as TextBlock;
            var new_command = e.NewValue as ICommand;
            // `ConditionalWeakTable.Add` throws when the key is already present, so the old entry
            // is removed first.
            _registeredCommands.Remove(block);
            _registeredCommands.Add(block, new_command);
        }

        /// <summary>
        /// The `Click` handler attached to every link built by `SetTextToTextBlock`.
        /// </summary>
        private static void OnUrlClick(object sender, RoutedEventArgs e)
        {
            var item = (Hyperlink)sender;
            if (item.NavigateUri.ToString().StartsWith("cmd:"))
            {
                try
                {
                    // `SetTextToTextBlock` adds links directly to `Inlines`, so their `Parent` is
                    // the `TextBlock` that keys the command table. A null parent makes
                    // `TryGetValue` throw, and that exception is caught and traced like a failing
                    // command.
                    var text_block = ((Hyperlink)sender).Parent as TextBlock;
                    if (_registeredCommands.TryGetValue(text_block, out var command))
                    {
                        command.Execute(null);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.TraceException(ex, nameof(OnUrlClick));
                }
            }
            else
            {
                // Any URI that does not start with "cmd:" goes here, outside the try block, so a
                // failure from `Process.Start` reaches the caller of the click.
                System.Diagnostics.Process.Start(item.NavigateUri.ToString());
            }
        }
    }
}
