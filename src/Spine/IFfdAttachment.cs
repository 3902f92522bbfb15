/*
 * Attachments answer through ApplyFFD whether FFD applies for a given source attachment.
 */
namespace Spine
{
    public interface IFfdAttachment
    {
        bool ApplyFFD(Attachment sourceAttachment);
    }
}
