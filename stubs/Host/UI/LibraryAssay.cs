// Stand-in for the host's assay-library types and their event arguments and images
// (VALVARIA.UI.Infrastructure): only the members this module uses.
using System;
using System.Windows;
using System.Windows.Media;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// An assay of the user's assay library.
    /// </summary>
    public class VALVARIALibraryAssay
    {
        /// <summary>
        /// Gets or sets the assay's description.
        /// </summary>
        public IValvariaAssayDescription AssayDescription { get; set; }
    }

    /// <summary>
    /// The arguments of an assay download.
    /// </summary>
    public class VALVARIAAssayDownloadEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The arguments of a change of the assays in the user's library.
    /// </summary>
    public class VALVARIAAssayInUserLibraryChangeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The host's images.
    /// </summary>
    public static class ImageResources
    {
        /// <summary>
        /// Gets the image that marks an updated item: a 16 by 16 green disc.
        /// </summary>
        public static ImageSource UpdateIcon { get; } = CreateUpdateIcon();

        private static ImageSource CreateUpdateIcon()
        {
            var icon = new DrawingImage(new GeometryDrawing(Brushes.Green, null, new EllipseGeometry(new Point(8, 8), 8, 8)));
            icon.Freeze();
            return icon;
        }
    }
}
