/*
 * An empty public class that declares no members and uses nothing from the imported namespace.
 */
using Utilities;

namespace HotSpotAnalysis
{
    public class Class1
    {

    }
}
