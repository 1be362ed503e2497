/*
 * A button whose ProductId, once set, puts that product's name in its content and the id in its
 * command parameter, so one shared command can tell which gift was pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Plugin.SailPlay.App.Wpf.Controls
{
    /// <summary>
    /// Кнопка добавления подарка: shows the product and runs its command with the product's id.
    /// </summary>
    public class GiftProductButton : Button
    {
        /// <summary>
        /// The callback runs only when the value changes, so a button left at Guid.Empty gets no
        /// caption and no parameter.
        /// </summary>
        public static readonly DependencyProperty ProductIdProperty =
                DependencyProperty.Register("ProductId",
                typeof(Guid), typeof(GiftProductButton), new PropertyMetadata(Guid.Empty, OnProductIdChangedCallBack));

        public Guid ProductId
        {
            get
            {
                return (Guid)GetValue(ProductIdProperty);
            }
            set
            {
                SetValue(ProductIdProperty, value);
            }
        }

        private static void OnProductIdChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var button = (GiftProductButton)sender;
            var productId = (Guid)e.NewValue;
            // An id the host doesn't know leaves the button with no caption.
            button.Content = PluginContext.Operations.TryGetProductById(productId)?.Name;
            button.CommandParameter = productId;
        }
    }
}
