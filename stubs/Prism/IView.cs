// Stand-in for Prism 5's Microsoft.Practices.Prism.Mvvm.IView and ViewModelLocationProvider: only the members the program calls.
using System;

namespace Microsoft.Practices.Prism.Mvvm
{
    /// <summary>
    /// A view whose view model the ViewModelLocationProvider sets as its DataContext.
    /// </summary>
    public interface IView
    {
        object DataContext { get; set; }
    }

    /// <summary>
    /// Finds the view model of a view by name: the view's full name with ".Views." replaced by
    /// ".ViewModels." and "Model" appended (a name not ending in "View" gets "ViewModel"), in the
    /// view's assembly. The factory set by the start creates it.
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static Func<Type, object> _defaultViewModelFactory = Activator.CreateInstance;

        public static void SetDefaultViewModelFactory(Func<Type, object> viewModelFactory)
        {
            _defaultViewModelFactory = viewModelFactory;
        }

        public static void AutoWireViewModelChanged(IView view)
        {
            Type viewType = view.GetType();
            string viewModelName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            viewModelName += viewModelName.EndsWith("View") ? "Model" : "ViewModel";
            Type viewModelType = viewType.Assembly.GetType(viewModelName);
            if (viewModelType != null)
            {
                view.DataContext = _defaultViewModelFactory(viewModelType);
            }
        }
    }
}
