/*
 * An empty model class in the SpatialAutocorrelation namespace, with only a constructor.
 */
namespace SpatialAutocorrelation
{
    public class AutocorrelationModel
    {
        public AutocorrelationModel()
        {
        }
    }
}
