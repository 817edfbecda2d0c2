/*
 * Base class for the bindable models. RaisePropertyChanged raises PropertyChanged with the given
 * name when any handler is attached. OnInitialize, called from the constructor, attaches the
 * class's own empty handler.
 */
using System.ComponentModel;

namespace CalroVio.Model
{
    public class Model : INotifyPropertyChanged
    {
        #region Public methods and operators
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructors and Destructors
        public Model()
        {
            // Calls a virtual method from the constructor, so overrides see derived field
            // initializers but not the work done in derived constructor bodies.
            this.OnInitialize();
        }
        #endregion

        #region Methods
        protected virtual void OnInitialize()
        {
            this.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
        }

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
