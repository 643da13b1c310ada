/*
 * Plain data holder for a school's name, code and URL.
 */
namespace SchoolApp.models
{
    public class SchoolInfo
    {
        public string Name { get; set; }
        /// <summary>
        /// 學校補習班代碼
        /// </summary>
        public string Sch_code { get; set; }

        /// <summary>
        /// The URL is stored as given; nothing here validates it.
        /// </summary>
        public string Sch_url { get; set; }

        public SchoolInfo()
        {
        }
    }
}
