/*
 * Base view model that gives every subclass the same DeviceModel through a static field; Pause and
 * Resume are empty virtual hooks that subclasses may override.
 */
namespace CalroVio.Model
{
    public class CalroVioModel : Model
    {
        #region Properties
        static DeviceModel _DeviceModel;
        public DeviceModel DeviceModel
        {
            get
            {
                return _DeviceModel;
            }
        }
        #endregion

        #region Constructors
        public CalroVioModel()
        {
            // Only the first instance constructed creates it; later instances reuse that object.
            if (_DeviceModel == null)
            {
                _DeviceModel = new DeviceModel();
            }
        }
        #endregion

        #region Methods
        protected virtual void Pause()
        {
        }

        protected virtual void Resume()
        {
        }
        #endregion
    }
}
