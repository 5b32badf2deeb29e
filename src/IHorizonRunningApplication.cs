/*
 * A running application, exposing only one parameterless void method.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonRunningApplication
    {
        void Placeholder();
    }
}
