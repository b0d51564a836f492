// Stand-in for the host's RefSYS utility (VALVARIA.UI.Infrastructure): user properties for the
// RefSYS properties the host does not know.
using System.Collections.Generic;
using Microsoft.Practices.Composite.Events;
using Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Services;

namespace BelneLia.TorroRex.Utility
{
    public static class HYSYSUtility
    {
        /// <summary>
        /// The user property name for a RefSYS property name, the same each time a name is asked
        /// for with the same dictionary.
        /// </summary>
        public static string CheckUserPropName(string name, ref Dictionary<string, string> userPropNames)
        {
            string userName;
            if (!userPropNames.TryGetValue(name, out userName))
            {
                userName = name;
                userPropNames.Add(name, userName);
            }
            return userName;
        }

        /// <summary>
        /// Adds a user property (no unit, group "User Properties", range min..max) to the property
        /// list, or returns the property of that name already there; null when the list takes no
        /// user properties.
        /// </summary>
        public static IValvariaProperty CreateUserDefinedDataProperty(IUnityContainer container, IEventAggregator eventAggregator,
            string name, double max, double min)
        {
            IValvariaPropertyList list = container.Resolve<IValvariaPropertyList>();
            IValvariaProperty property = list.Find(name);
            VALVARIAPropertyList userList = list as VALVARIAPropertyList;
            if (property == null && userList != null)
            {
                VALVARIAProperty userProperty = userList.Add(name, "User Properties", null);
                userProperty.MinValue = min;
                userProperty.MaxValue = max;
                property = userProperty;
            }
            return property;
        }
    }
}
