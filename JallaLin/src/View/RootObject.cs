/*
 * A XAML markup extension that returns the root object of the markup being loaded, or null when
 * the parser offers no root-object provider.
 */
using System;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Xaml;

namespace JallaLin.View
{
    [MarkupExtensionReturnType(typeof(ContentControl))]
    public class RootObject : MarkupExtension
    {

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IRootObjectProvider rootObjectProvider = (IRootObjectProvider)serviceProvider.GetService(typeof(IRootObjectProvider));
            return rootObjectProvider != null ? rootObjectProvider.RootObject : null;
        }
    }
}
