// Stand-in for the host's options and its global object accessor (VALVARIA.UI.Infrastructure).
using Unity;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The host's options.
    /// </summary>
    public interface IValvariaOptions
    {
        /// <summary>
        /// The folder for the host's temporary and log files.
        /// </summary>
        string TempPath { get; }
    }
}

namespace BelneLia.TorroRex.Services
{
    public class VALVARIAOptions : IValvariaOptions
    {
        public VALVARIAOptions(string tempPath)
        {
            TempPath = tempPath;
        }

        public string TempPath { get; private set; }
    }
}

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Gives code without a container the host's container.
    /// </summary>
    public class VALVARIAGlobalObjectAccessor
    {
        private static readonly VALVARIAGlobalObjectAccessor _instance = new VALVARIAGlobalObjectAccessor();

        public static VALVARIAGlobalObjectAccessor Instance
        {
            get { return _instance; }
        }

        public IUnityContainer UnityContainer { get; set; }
    }
}
