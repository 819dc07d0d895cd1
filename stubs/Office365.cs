// Stand-in for the program's Office 365 connection manager, which the first commit does not
// hold: it keeps in memory, per folder URL, the messages appended to that folder.
using System.Collections.Generic;
using Aspose.Email;
using Microsoft.Exchange.WebServices.Data;

public class CCommonAsposeManager
{
    // Set while the access token is being refreshed.
    public volatile bool m_bTokenINprogress;

    public readonly Dictionary<string, List<Item>> Folders = new Dictionary<string, List<Item>>();

    // Appends the messages to the folder at strFolderUrl and returns the items stored for them.
    public List<Item> AppendMessages(string strFolderUrl, List<MailMessage> messages)
    {
        List<Item> items = messages.ConvertAll(message => new Item { Subject = message.Subject });
        lock (Folders)
        {
            if (!Folders.TryGetValue(strFolderUrl, out List<Item> folder))
            {
                Folders[strFolderUrl] = folder = new List<Item>();
            }
            folder.AddRange(items);
        }
        return items;
    }
}
