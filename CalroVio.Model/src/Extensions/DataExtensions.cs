/*
 * Declares a class, internal by default, that has no members.
 */
using CalroVio.Data;
using CalroVio.Usb;
using CalroVio.Shared;
using CalroVio.Shared.Extensions;

namespace CalroVio.Model.Extensions
{
    class DataExtensions
    {
    }
}
