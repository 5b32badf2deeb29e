/*
 * An empty class, used as the type of a network quality state's Parameters.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonParameters
    {
    }
}
