using BelneLia.TorroRex.UI.Infrastructure;
using Unity;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// The download screen that the screen factory catalog creates by FactoryKey: the download
    /// view model and, on demand, its WPF view. No WPF type is kept in a field or base, so the
    /// module registers it where WPF does not run.
    /// </summary>
    public class VALVARIADownloadAssayScreen
    {
        /// <summary>
        /// The key the screen is registered and created by.
        /// </summary>
        public const string FactoryKey = "VALVARIADownloadAssayScreen";

        private object _view;

        /// <summary>
        /// Initializes a new instance of the VALVARIADownloadAssayScreen class with the registered
        /// download view model.
        /// </summary>
        /// <param name="container">The IUnityContainer instance.</param>
        public VALVARIADownloadAssayScreen(IUnityContainer container)
        {
            ViewModel = (VALVARIADownloadAssayViewModel)container.Resolve<IValvariaViewModel>("VALVARIADownloadAssayViewModel");
        }

        /// <summary>
        /// Gets the download view model.
        /// </summary>
        public VALVARIADownloadAssayViewModel ViewModel { get; private set; }

        /// <summary>
        /// Gets the screen's WPF view, created on the first call.
        /// </summary>
        public object View
        {
            get
            {
                if (_view == null)
                    _view = new VALVARIADownloadAssayView(ViewModel);
                return _view;
            }
        }
    }
}
