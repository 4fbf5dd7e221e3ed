/*
 * Wraps a path, relative or absolute, in a WPF Image control backed by a BitmapImage; the
 * UriSource is set between BeginInit and EndInit so the bitmap loads from it.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace LannoRio.Pellalix.Designer.Modules.ReportBuilder
{
    class ReportBuilderUtilities
    {
        public static Image CreateImage(string path)
        {
            Image I = new Image();
            BitmapImage B = new BitmapImage();
            B.BeginInit();
            Uri U = new Uri(path, System.UriKind.RelativeOrAbsolute);
            B.UriSource = U;
            B.EndInit();
            I.Source = B;
            return I;
        }
    }
}
