using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/iconpacks", "MahApps.Metro.IconPacks")]

namespace MahApps.Metro.IconPacks
{
    /// <summary>
    /// An icon of the given kind. The stand-in holds no icon drawings: the control takes its size
    /// and shows nothing.
    /// </summary>
    public abstract class PackIconBase<TKind> : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            "Kind", typeof(TKind), typeof(PackIconBase<TKind>), new FrameworkPropertyMetadata(default(TKind)));

        public TKind Kind
        {
            get { return (TKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }
    }

    public enum PackIconModernKind
    {
        None,
        DownloadBox,
        Edit,
        File,
        Pen
    }

    public enum PackIconMaterialKind
    {
        None,
        Folder
    }

    public class PackIconModern : PackIconBase<PackIconModernKind>
    {
    }

    public class PackIconMaterial : PackIconBase<PackIconMaterialKind>
    {
    }
}
