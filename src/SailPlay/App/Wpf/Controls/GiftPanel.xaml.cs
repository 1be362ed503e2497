/*
 * A WPF user control that shows a gift title and a product button, driven by two dependency
 * properties. Setting Text sends the string through a static change callback to a virtual instance
 * method, which writes it into TitleTextBlock. Setting ProductId takes the same route to switch
 * the control's visibility and pass the id to GiftProductButton. AddProductCommand is only stored,
 * with a null default.
 */
using Plugin.SailPlay.App.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Plugin.SailPlay.App.Wpf.Controls
{
    /// <summary>
    /// Логика взаимодействия для GiftPanel.xaml
    /// </summary>
    public partial class GiftPanel : UserControl
    {
        public GiftPanel()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the named elements loaded from XAML already exist
            // when the language dictionary is applied.
            CultureHelper.SetLanguageDictionary(this);
        }

        #region Fields

        /// <summary>
        /// WPF calls the change callback only when the new value differs from the old one, so
        /// setting the same title twice updates the TextBlock once.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
                DependencyProperty.Register("Text",
                typeof(string), typeof(GiftPanel), new PropertyMetadata(OnTextChangedCallBack));

        /// <summary>
        /// The default is null, so setting null on a new panel raises no callback and leaves it
        /// visible.
        /// </summary>
        public static readonly DependencyProperty ProductIdProperty =
        DependencyProperty.Register("ProductId",
        typeof(Guid?), typeof(GiftPanel), new PropertyMetadata(OnProductIdChangedCallBack));

        public static readonly DependencyProperty AddProductCommandProperty =
                DependencyProperty.Register("AddProductCommand",
                typeof(ICommand), typeof(GiftPanel), new UIPropertyMetadata(null));

        #endregion

        #region Properties

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public Guid? ProductId
        {
            get
            {
                return (Guid?)GetValue(ProductIdProperty);
            }
            set
            {
                SetValue(ProductIdProperty, value);
            }
        }

        public ICommand AddProductCommand
        {
            get
            {
                return (ICommand)GetValue(AddProductCommandProperty);
            }
            set
            {
                SetValue(AddProductCommandProperty, value);
            }
        }

        #endregion

        #region Méthodes

        private static void OnTextChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((GiftPanel)sender).OnTextChanged((string)e.NewValue);
        }

        private static void OnProductIdChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((GiftPanel)sender).OnProductIdChanged((Guid?)e.NewValue);
        }

        protected virtual void OnTextChanged(string value)
        {
            this.TitleTextBlock.Text = value;
        }

        protected virtual void OnProductIdChanged(Guid? value)
        {
            // Hidden, unlike Collapsed, keeps the panel's layout space, and the button is reset to
            // Guid.Empty.
            if (!value.HasValue)
            {
                Visibility = Visibility.Hidden;
                GiftProductButton.ProductId = Guid.Empty;
                return;
            }
            Visibility = Visibility.Visible;
            // Reading the property gives the same value as the parameter, because WPF stores the
            // new value before it calls the change callback.
            GiftProductButton.ProductId = ProductId.Value;
        }

        #endregion
    }
}
