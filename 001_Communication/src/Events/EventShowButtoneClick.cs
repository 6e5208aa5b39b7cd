/*
 * Holds no data and, unlike EventConnectButtoneClick, does not derive from EventArgs.
 */
namespace Communication.Events
{
    public class EventShowButtoneClick
    {
        public EventShowButtoneClick() { }
    }
}
