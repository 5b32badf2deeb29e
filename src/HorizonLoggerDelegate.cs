/*
 * The shape of a log handler: the emitting source, level, and message text.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public delegate void HorizonLoggerDelegate(string source, HorizonLogLevel level, string message);
}
