using GalaSoft.MvvmLight;

namespace ProSightLite.ViewModels
{
    /// <summary>
    /// The data context of the publish dialog: the characterization being published.
    /// </summary>
    public class PublishViewModel : ViewModelBase
    {
        public PublishViewModel(MainViewModel mainViewModel)
        {
            MainViewModel = mainViewModel;
        }

        public MainViewModel MainViewModel { get; }
    }
}
