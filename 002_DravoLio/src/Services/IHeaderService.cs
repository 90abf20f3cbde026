/*
 * Declares a service that returns ModuleHeadPojo items and refreshes one or a collection of them
 * by property name.
 */
using DravoLio.Views.Pojo;
using System.Collections.ObjectModel;

namespace DravoLio.Services
{
    public interface IHeaderService
    {
        ObservableCollection<ModuleHeadPojo> GetModuleHeaders();
        void RefreshModuleHeadPojo(ModuleHeadPojo head, string propertyName);
        void RefreshModuleHeadPojo(ObservableCollection<ModuleHeadPojo> heads, string propertyName);
    }
}
