/*
 * Registers this module's parts with the container and screen catalog when the module system
 * initializes it.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Modularity;
using Unity;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
	/// <summary>
	/// The three view model registrations are named, each under its own class name, so they resolve
	/// only when that name is given. The download screen is registered in the catalog under the
	/// screen's own factory key.
	/// </summary>
	[Module(ModuleName = "VALVARIA.ExternalAssaySupport")]
	public class Module : IModule 
	{
		#region externl parts of modular
		private IUnityContainer _container;

        private IScreenFactoryCatalog _screenFactoryCatalog;

        private ICommonShellViewRegistry _viewRegistry;

        #endregion

        /// <summary>
        /// The container, catalog and registry are supplied by the container that builds the
        /// module. They are kept for Initialize, which is where registration happens.
        /// </summary>
        public Module(IUnityContainer container, IScreenFactoryCatalog screenFactoryCatalog, ICommonShellViewRegistry viewRegistry)
		{
			_container = container;
			_screenFactoryCatalog = screenFactoryCatalog;
			_viewRegistry = viewRegistry;
		}

		public void Initialize()
		{
			_container.RegisterType<IValvariaViewModel, VALVARIADownloadAssayViewModel>("VALVARIADownloadAssayViewModel");
			_container.RegisterType<IValvariaViewModel, VALVARIAAssayFilterConditionViewModel>("VALVARIAAssayFilterConditionViewModel");
			_container.RegisterType<IValvariaViewModel, VALVARIAAssayFilterResultViewModel>("VALVARIAAssayFilterResultViewModel");

			_screenFactoryCatalog.RegisterScreenFactory(VALVARIADownloadAssayScreen.FactoryKey, typeof(VALVARIADownloadAssayScreen));

			// Unnamed default registration, so callers resolve IValvariaImportExternalAssay
			// without a name.
			_container.RegisterType<IValvariaImportExternalAssay, VALVARIAImportExternalAssay>();
		}
	}
}
