/*
 * User control that exposes two string dependency properties, LayoutText and MyText, for use in
 * XAML. It also implements INotifyPropertyChanged, raising the event when MyText is assigned
 * through its property wrapper.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JallaLin.View.UserControls
{
    /// <summary>
    /// Interaction logic for SearchBox.xaml
    /// </summary>
    public partial class SearchBox : UserControl, INotifyPropertyChanged
    {
        #region Public Properties
        /// <summary>
        /// The default is an empty string, so the getter returns empty rather than null until a
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty LayoutTextProperty =
            DependencyProperty.Register(
                "LayoutText",
                typeof(string),
                typeof(SearchBox),
                new PropertyMetadata(string.Empty)
            );

        public string LayoutText
        {
            get { return (string)GetValue(LayoutTextProperty); }
            set { SetValue(LayoutTextProperty, value); }
        }



        /// <summary>
        /// Registered under the name "MyText" so that it matches the property wrapper below rather
        /// than this field's name.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "MyText",
                typeof(string),
                typeof(SearchBox),
                new PropertyMetadata("")
            );

        public string MyText
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                // WPF bindings and styles call SetValue directly and skip this wrapper, so the
                // event fires only for assignments made in code.
                SetPropertyChanged("MyText");
            }
        }
        #endregion Public Properties

        public event PropertyChangedEventHandler PropertyChanged;

        public void SetPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public SearchBox()
        {
            InitializeComponent();
        }
    }
}
