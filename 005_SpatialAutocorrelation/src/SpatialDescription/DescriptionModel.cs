/*
 * An empty model class in the SpatialDescription namespace, with only a constructor.
 */
namespace SpatialDescription
{
    public class DescriptionModel
    {
        public DescriptionModel()
        {
        }
    }
}
