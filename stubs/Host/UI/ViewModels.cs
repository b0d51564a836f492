// Stand-in for the host's view-model bases (VALVARIA.UI.Infrastructure): only the members this
// module calls. Kept free of WPF types so that view models on the import path load without WPF.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Unity;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A view model of a host screen or of a part of one.
    /// </summary>
    public interface IValvariaViewModel
    {
        /// <summary>
        /// Gets or sets the view model's type name.
        /// </summary>
        string Type { get; set; }

        /// <summary>
        /// Gets or sets the view model that holds this one.
        /// </summary>
        IValvariaViewModel Parent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the data holds unsaved user edits.
        /// </summary>
        bool IsDirty { get; set; }

        /// <summary>
        /// Builds the data the view shows.
        /// </summary>
        void BuildData();

        /// <summary>
        /// Runs a named command with its arguments.
        /// </summary>
        /// <param name="commandname">The command name.</param>
        /// <param name="args">The command arguments.</param>
        void RunCommand(string commandname, object args);
    }

    /// <summary>
    /// The basic view model: container, type, parent, dirty flag and column widths.
    /// </summary>
    public class VALVARIABasicViewModel : IValvariaViewModel
    {
        /// <summary>
        /// The unity container.
        /// </summary>
        protected IUnityContainer _container;

        /// <summary>
        /// Gets or sets the unity container.
        /// </summary>
        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }

        /// <summary>
        /// Gets or sets the view model's type name.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the view model that holds this one.
        /// </summary>
        public IValvariaViewModel Parent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the data holds unsaved user edits.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Gets or sets the saved column widths by column index; null when none are saved.
        /// </summary>
        public Dictionary<int, double> ColumnWidthSetting { get; set; }

        /// <summary>
        /// Builds the data the view shows; the basic view model has none.
        /// </summary>
        public virtual void BuildData()
        {
        }

        /// <summary>
        /// Runs a named command; the basic view model handles none.
        /// </summary>
        /// <param name="commandname">The command name.</param>
        /// <param name="args">The command arguments.</param>
        public virtual void RunCommand(string commandname, object args)
        {
        }
    }

    /// <summary>
    /// The basic view model of assay lists that are filtered by property conditions.
    /// </summary>
    public class VALVARIAAssayLibraryBasicViewModel : VALVARIABasicViewModel
    {
        /// <summary>
        /// Gets or sets the property conditions an assay must meet.
        /// </summary>
        public ObservableCollection<VALVARIAItemFilterCondition> Conditions { get; set; } = new ObservableCollection<VALVARIAItemFilterCondition>();

        /// <summary>
        /// Gets or sets the units the condition properties are shown in; null when not chosen.
        /// </summary>
        public List<string> DisplayUnits { get; set; }

        /// <summary>
        /// Applies the conditions to the list.
        /// </summary>
        public virtual void ApplyFilter()
        {
        }
    }
}
