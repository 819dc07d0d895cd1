// Stand-in for Aspose.Email (a paid, licensed library that no registry here serves): the mail
// message the files pass around, told apart by its subject.
namespace Aspose.Email
{
    public class MailMessage
    {
        public string Subject { get; set; }
    }
}
