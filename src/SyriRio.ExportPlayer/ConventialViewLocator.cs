using System;
using ReactiveUI;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// Finds FooView for FooViewModel in the view model's own namespace and assembly. The runtime
    /// type is used, so a view model bound through an interface still finds its view. Views are
    /// made by reflection; they are not in the container.
    /// </summary>
    public class ConventialViewLocator : IViewLocator
    {
        const string ViewModelSuffix = "ViewModel";

        public IViewFor ResolveView<T>(T viewModel, string contract = null)
        {
            if (viewModel == null)
            {
                return null;
            }

            var viewModelType = viewModel.GetType();
            if (!viewModelType.Name.EndsWith(ViewModelSuffix, StringComparison.Ordinal))
            {
                this.Log().Debug($"No view for {viewModelType.FullName}: its name does not end in {ViewModelSuffix}.");
                return null;
            }

            var viewTypeName = viewModelType.FullName.Substring(0, viewModelType.FullName.Length - "Model".Length);
            var viewType = viewModelType.Assembly.GetType(viewTypeName);
            if (viewType == null || !typeof(IViewFor).IsAssignableFrom(viewType))
            {
                this.Log().Warn($"Couldn't find the view {viewTypeName} for {viewModelType.FullName}.");
                return null;
            }

            return (IViewFor)Activator.CreateInstance(viewType);
        }
    }
}
