/*
 * Picks a filesystem-backed section provider for a path chosen in an open-file dialog. The
 * dialog's 1-based filter index selects the zip, single-text-file or directory provider. An empty
 * path or a read-only file is reported through ErrorMessage and no provider is created. A failure
 * while building a provider becomes an ArgumentException. DialogFilters gives the filters in the
 * same order that the index is matched against.
 */
using System;
using System.IO;
using GaldaLor.Synergy.Asup.Fetch.Properties;

namespace GaldaLor.Synergy.Asup.Fetch
{
    public class ChoosesFileBasedAsupSectionProvider
    {
        public ChoosesFileBasedAsupSectionProvider(string path, int selectedFilterIndex)
        {
            // In these early-return cases ChosenProvider stays null, so callers must check it
            // before use.
            if (string.IsNullOrEmpty(path))
            {
                ErrorMessage = "File does not exist.";
                return;
            }
            else if (!string.IsNullOrEmpty(path) && (File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                ErrorMessage = "Can't open a Read-Only file";
                return;
            }
            else
            {
                // Set before the attempt so that the catch can use it. It stays set even when a
                // provider is created, so only a non-null ChosenProvider shows success.
                ErrorMessage = Resources.DoesNotContainAsupContentMessage;
                try
                {
                    // The index is 1-based: 1 picks the zip provider, 2 the single text file and 3
                    // the directory. An index of 0 or 4 throws IndexOutOfRangeException, which the
                    // catch turns into ArgumentException.
                    if (DialogFilters[selectedFilterIndex - 1].Equals(ProvidesAsupSectionContentFromZipFile.OpenFileDialogFilter))
                    {
                        ChosenProvider = new ProvidesAsupSectionContentFromZipFile(path);
                    }
                    else if (DialogFilters[selectedFilterIndex - 1].Equals(ProvidesAsupSectionContentFromSingleTextFile.OpenFileDialogFilter))
                    {
                        ChosenProvider = new ProvidesAsupSectionContentFromSingleTextFile(path);
                    }
                    else
                    {
                        // The directory provider gets the folder that contains the chosen file,
                        // since the user picks SYSCONFIG-A inside that folder.
                        ChosenProvider = new ProvidesAsupSectionContentFromDirectory(Directory.GetParent(path).FullName);
                    }
                }
                catch (Exception)
                {
                    throw new ArgumentException(ErrorMessage);
                }
            }
        }

        public ProvidesAsupSectionContentFromFilesystem ChosenProvider { get; private set; }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// A new array is returned on each read. Its order must match the index mapping in the
        /// constructor.
        /// </summary>
        public static string[] DialogFilters
        {
            get
            {
                return new string[] { ProvidesAsupSectionContentFromZipFile.OpenFileDialogFilter,
                                      ProvidesAsupSectionContentFromSingleTextFile.OpenFileDialogFilter,
                                      ProvidesAsupSectionContentFromDirectory.OpenFileDialogFilter};
            }
        }

        public static string OpenFileDialogFilter
        {
            get
            {
                // Each filter is already a "description|pattern" pair, so joining them with "|"
                // gives the full dialog filter string, in which the n-th pair is filter index n.
                return string.Join("|", DialogFilters);
            }
        }
    }
}
