/*
 * Shared base for providers that read local files. It adds FileName and ErrorMessage properties
 * that only subclasses can set.
 */
namespace GaldaLor.Synergy.Asup.Fetch
{
    public abstract class ProvidesAsupSectionContentFromFilesystem : ProvidesAsupSectionContent
    {
        public string FileName { get; protected set; }

        public string ErrorMessage { get; protected set; }

        protected ProvidesAsupSectionContentFromFilesystem()
        {
        }
    }
}
