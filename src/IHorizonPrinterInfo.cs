/*
 * Printer name plus default and selected flags, all settable by callers.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonPrinterInfo
    {
        string Name { get; set; }
        bool IsDefault { get; set; }
        bool IsSelected { get; set; }
    }
}
