/*
 * A lazily created singleton relays view requests. ShowView packs a name, data context and unload
 * flag into NavigationEventArgs and raises ShowViewEvent, doing nothing when no handler is
 * attached. The Type property is left unset by ShowView.
 */
using System;
using System.Windows;

namespace CalroVio.Model
{
    public class NavigationEventArgs : RoutedEventArgs
    {
        public Type Type { get; set; }
        public string Name { get; set; }
        public Object DataContext { get; set; }
        public bool Unload { get; set; }
    }


    public class NavigationController
    {

        public delegate void NavigationEventHandler( object sender, NavigationEventArgs e );

        public static NavigationController _instance;

        public static NavigationController Instance
        {
            get
            {
                if ( _instance == null ) _instance = new NavigationController();
                return _instance;
            }
        }

        public event NavigationEventHandler ShowViewEvent;

        public void ShowView( string name, object dataContext, bool unload )
        {
            if ( ShowViewEvent != null )
            {
                ShowViewEvent( this, new NavigationEventArgs() { DataContext = dataContext, Name = name, Unload = unload  });
            }

        }
    }
}
