using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Zallevia.CustomWindow
{
    /// <summary>
    /// Window with an overlay layer above its Content that covers the whole client area. Overlays
    /// sit on a semi-transparent backdrop that takes all mouse input, so the Content below cannot
    /// be used while one is shown.
    /// </summary>
    public class ZalleviaMainWindow : Window
    {
        private const string OverlayHostName = "PART_OverlayHost";

        private readonly Dictionary<UIElement, Grid> _backdrops = new Dictionary<UIElement, Grid>();

        public ZalleviaMainWindow()
        {
            Template = CreateTemplate();
        }

        /// <summary>
        /// Shows <paramref name="overlay"/> above the Content, over the whole client area. Must be
        /// called on the window's thread.
        /// </summary>
        public void AddFullScreenOverlay(UIElement overlay)
        {
            if (overlay == null || _backdrops.ContainsKey(overlay))
            {
                return;
            }

            // The template may not be applied yet when the window has not been shown.
            ApplyTemplate();
            var host = GetTemplateChild(OverlayHostName) as Grid;
            if (host == null)
            {
                throw new InvalidOperationException("The window template has no overlay host.");
            }

            var backdrop = new Grid { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)) };
            KeyboardNavigation.SetTabNavigation(backdrop, KeyboardNavigationMode.Cycle);
            backdrop.Children.Add(overlay);
            host.Children.Add(backdrop);
            _backdrops.Add(overlay, backdrop);
        }

        /// <summary>
        /// Removes an overlay added by <see cref="AddFullScreenOverlay"/>; any other element is ignored.
        /// Must be called on the window's thread.
        /// </summary>
        public void RemoveFullScreenOverlay(UIElement overlay)
        {
            Grid backdrop;
            if (overlay == null || !_backdrops.TryGetValue(overlay, out backdrop))
            {
                return;
            }

            _backdrops.Remove(overlay);
            backdrop.Children.Remove(overlay);
            ((Panel)backdrop.Parent).Children.Remove(backdrop);
        }

        /// <summary>
        /// Border (the window's Background) > AdornerDecorator > Grid holding the ContentPresenter
        /// and, above it, the overlay host.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));

            var adornerDecorator = new FrameworkElementFactory(typeof(AdornerDecorator));
            var grid = new FrameworkElementFactory(typeof(Grid));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            var overlayHost = new FrameworkElementFactory(typeof(Grid), OverlayHostName);

            grid.AppendChild(content);
            grid.AppendChild(overlayHost);
            adornerDecorator.AppendChild(grid);
            border.AppendChild(adornerDecorator);

            return new ControlTemplate(typeof(Window)) { VisualTree = border };
        }
    }
}
