/*
 * Plain data holders with no behavior: a selected filter ID and type, a school's ID and name, and
 * a list of file IDs.
 */
#nullable disable

namespace SchoolApp.Synchronization
{
    public class SelectedFilter
    {
        public int SelectedID { get; set; }

        public FilterType SelectedType { get; set; }
    }

    public class SchoolData
    {
        public int ShoolID { get; set; }

        public string Name { get; set; }
    }

    public class DownloadFileList
    {
        public System.Collections.Generic.List<string> FileIDs { get; set; }
    }
}
