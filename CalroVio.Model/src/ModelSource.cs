/*
 * Exposes the shared ModelLocator singleton through an instance property.
 */
namespace CalroVio.Model
{
    public class ModelSource
    {
        public ModelLocator Model { get { return ModelLocator.Instance; } }
    }
}
