/*
 * Contract that returns the sample list as an observable collection of Option items.
 */
using System.Collections.ObjectModel;
using DravoLio.Views.Pojo;

namespace DravoLio.Services
{
    public interface ISampleProjectService
    {
        ObservableCollection<Option> InitSampleList();


    }
}
