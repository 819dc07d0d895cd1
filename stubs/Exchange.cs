// Stand-in for the Exchange Web Services managed API (not served here): an item stored in a
// folder.
namespace Microsoft.Exchange.WebServices.Data
{
    public class Item
    {
        public string Subject { get; set; }
    }
}
