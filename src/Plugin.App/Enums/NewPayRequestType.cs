/*
 * Kind of queued NewPay request; Return is the only kind.
 */
namespace Plugin.App.Enums
{
    public enum NewPayRequestType
    {
        Return
    }
}
