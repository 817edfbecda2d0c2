using CalroVio.Data;
using CalroVio.Services.CalroVioServiceReference;
using CalroVio.Usb;
using CalroVio.Shared;
using CalroVio.Shared.Extensions;

namespace CalroVio.Model.Extensions
{
    /// <summary>
    /// An empty class.
    /// </summary>
    class DataExtensions
    {
    }
}
