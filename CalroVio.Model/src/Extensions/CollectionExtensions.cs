using System.Collections.ObjectModel;
using System.Windows;

namespace CalroVio.Shared.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds on the application's dispatcher when called from another thread, as device events
        /// are.
        /// </summary>
        public static void AddSafe<T>( this ObservableCollection<T> collection, T item )
        {
            if ( Application.Current == null || Application.Current.Dispatcher.CheckAccess() )
            {
                collection.Add( item );
            }
            else
            {
                Application.Current.Dispatcher.Invoke( () => collection.Add( item ) );
            }
        }
    }
}
